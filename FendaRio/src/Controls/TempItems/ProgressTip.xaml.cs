/*
 * A clickable tip that raises evClickThis when pressed and swallows the press.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 随堂练习进行中的提示，DataContext是RandomAnswerViewModel，点击打开进行中的练习
    /// </summary>
    public partial class ProgressTip : UserControl
    {
        public delegate void EventClickThis();

        public event EventClickThis evClickThis;

        public ProgressTip()
        {
            InitializeComponent();
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event is null while nobody subscribes, hence the check before invoking it.
            if (evClickThis != null)
                evClickThis();
            e.Handled = true;
        }
    }
}
