using FendaRio.Common;
using FendaRio.Controls.TempItems;
using FendaRio.Models;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using System.Windows;

namespace FendaRio.views
{
    /// <summary>
    /// 上课窗口：资源列表、白板上的资源面板和课堂工具
    /// </summary>
    public partial class WindowCourse : Window
    {
        public CourseViewModel Course = App.Course;

        public Loadview loading = new Loadview();

        /// <summary>
        /// 班级学生和在线情况
        /// </summary>
        public studentTotalInfo padStuTotalInfo = new studentTotalInfo();

        /// <summary>
        /// 已发布的纸笔随机选择题
        /// </summary>
        public PenRandomChoiceHadPublish penChoice = null;

        /// <summary>
        /// 进行中的纸笔随机选择题，没有时为null
        /// </summary>
        public ClassPackageModel remenberRandomModel = null;

        public PenWritingTempSubject penWritingControl = null;

        public delegate void CancelNotify();
        /// <summary>
        /// 点击上课窗口空白处时通知各面板取消选择状态
        /// </summary>
        public event CancelNotify cancelNotify;

        public WindowCourse()
        {
            InitializeComponent();
            tips.DataContext = new RandomAnswerViewModel();
        }

        public void setWinParent(Window w)
        {
            w.Owner = this;
        }

        public void OnShowHelpWindow()
        {
        }

        public void SelectTopControl()
        {
        }

        public void CreatePenChoice(ClassPackageModel model, PenRandomChoice choice)
        {
        }

        /// <summary>
        /// 网络管控开关，0表示已开启，1表示已关闭
        /// </summary>
        public int SwitchNetControl(TeacherControl ctrl)
        {
            return ctrl == TeacherControl.ON ? 0 : 1;
        }
    }
}
