/*
 * Popup shown when a countdown ends. It resets the course window's timer label and offers either
 * to pick a new time or simply to close.
 */
using System.Windows;

namespace FendaRio.views.TimerControl
{
    /// <summary>
    /// 倒计时结束的提示，创建即显示
    /// </summary>
    public partial class TimeEnd : Window
    {
        WindowCourse m_parent = null;

        public TimeEnd(WindowCourse p)
        {
            InitializeComponent();
            m_parent = p;
            // Sets the course window's timer caption back to its idle text, because the countdown
            // is over.
            m_parent.timerName.Text = "计时器";
            this.Owner = p;
            this.Show();
        }

        /// <summary>
        /// 关闭提示，重新选择时间
        /// </summary>
        private void btnReStart_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            StartTimer start = new StartTimer(m_parent);
            start.Showbg();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
