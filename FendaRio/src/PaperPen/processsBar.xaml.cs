/*
 * Zoom slider that shows its value as a whole percent and forwards every change to one optional
 * listener. show flips between fully visible and hidden, and ModifyOpactity always hides.
 */
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.PaperPen.processsBar
{
    public delegate void NotifyValueChange(double value);

    /// <summary>
    /// 放大缩小的进度条（100%~400%）
    /// </summary>
    public partial class processsBar : UserControl
    {
        public NotifyValueChange changeNotify;

        public processsBar()
        {
            InitializeComponent();
        }

        private void bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so 150.7 shows as "150%" while changeNotify still gets the exact
            // 150.7.
            text.Text = (int)e.NewValue + "%";
            if (changeNotify != null)
                changeNotify(e.NewValue);
        }

        /// <summary>
        /// 点击放大按钮时显示或隐藏
        /// </summary>
        public void show()
        {
            Opacity = Opacity == 0 ? 1 : 0;
        }

        public void ModifyOpactity()
        {
            Opacity = 0;
        }
    }
}
