/*
 * Fills one student row from a StudentInfoViewModel and chooses which optional parts show, based
 * on the list kind and the student's state.
 */
using FendaRio.ViewModel;
using FendaRio.views.Reward;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FendaRio.Controls
{
    /// <summary>
    /// 学生名单中的一行：头像、名字、红旗数量和操作按钮。DataContext是学生的StudentInfoViewModel，
    /// 奖励按钮默认隐藏，由名单按需显示并挂接事件。
    /// </summary>
    public partial class StudentInfoItem : UserControl
    {
        /// <summary>
        /// Public copies of the view model's id and name, taken once here, so they do not follow
        /// later changes to the view model.
        /// </summary>
        public string _userid = "";
        public string _name = "";

        /// <param name="vm">学生信息</param>
        /// <param name="state">平板名单：是否在线；纸笔名单：是否未匹配手写板（显示“匹配”，否则显示“解绑”）</param>
        /// <param name="paperPen">是否纸笔名单</param>
        /// <param name="sameName">班里有同名学生时显示学号</param>
        public StudentInfoItem(StudentInfoViewModel vm, bool state, bool paperPen, bool sameName)
        {
            InitializeComponent();
            DataContext = vm;
            _userid = vm.Userid;
            _name = vm.Username;
            name.Text = vm.Username;
            userid.Text = vm.Userid;
            flag.Source = FlagTool.GetImage(ImgFlag.RED);
            if (sameName)
                userid.Visibility = Visibility.Visible;
            // In paper-pen lists exactly one of the match and unbind buttons is made visible. In
            // tablet lists an offline student's name is greyed, and an online one keeps the
            // default look.
            if (paperPen)
            {
                if (state)
                    match.Visibility = Visibility.Visible;
                else
                    Untying.Visibility = Visibility.Visible;
            }
            else if (!state)
            {
                name.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
            }
        }
    }
}
