using GalaSoft.MvvmLight;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// 纸笔作答界面的学生文字数据。StuAnswerControl只建了一个实例，没有用到任何成员。
    /// </summary>
    public class StudentTextDataViewModel : ObservableObject
    {
    }
}
