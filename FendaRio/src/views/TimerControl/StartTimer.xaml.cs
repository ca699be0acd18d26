/*
 * Timer setup control hosted on a NameListBackground overlay window. It lets the teacher pick
 * minutes and seconds, then starts a TimeRunning countdown or restarts one that already exists.
 * Clicking or touching the overlay background, or pressing Cancel, closes the overlay.
 */
using FendaRio.Common;
using FendaRio.Controls;
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.views.TimerControl
{
    /// <summary>
    /// 计时器设置：选择时长后开始倒计时
    /// </summary>
    public partial class StartTimer : UserControl
    {
        WindowCourse m_parent = null;

        public NameListBackground bg = new NameListBackground();

        // 分钟最多99，TimeRunning的数字图片只有0到9
        int minute = 5;
        int second = 0;

        public StartTimer(WindowCourse p)
        {
            InitializeComponent();
            m_parent = p;
            SetShowTime();
            // Centers the control on the primary screen; for example, a width of 600 on a 1920
            // screen puts its left edge at 660.
            Canvas.SetLeft(this, (SystemParameters.PrimaryScreenWidth - Width) / 2.0);
            Canvas.SetTop(this, (SystemParameters.PrimaryScreenHeight - Height) / 2.0);
            bg.can.Children.Add(this);
            bg.back.MouseLeftButtonDown += (sender, e) =>
            {
                bg.Close();
                e.Handled = true;
            };
            bg.back.TouchDown += (sender, e) =>
            {
                bg.Close();
                e.Handled = true;
            };
            // Owning the overlay by the course window keeps it tied to that window.
            bg.Owner = m_parent;
        }

        /// <summary>
        /// 显示设置界面
        /// </summary>
        public void Showbg()
        {
            bg.Show();
            bg.SetTimeTopmost();
        }

        private void SetShowTime()
        {
            minText.Text = minute.ToString("00");
            secText.Text = second.ToString("00");
        }

        private void Change_Click(object sender, RoutedEventArgs e)
        {
            if (sender == minUp)
                minute = minute == 99 ? 0 : minute + 1;
            else if (sender == minDown)
                minute = minute == 0 ? 99 : minute - 1;
            else if (sender == secUp)
                second = second == 59 ? 0 : second + 1;
            else if (sender == secDown)
                second = second == 0 ? 59 : second - 1;
            SetShowTime();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            bg.Close();
        }

        /// <summary>
        /// 已有的计时窗口重新开始，没有时新建一个
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Example: 5 minutes 0 seconds gives 300 seconds.
            int sec = minute * 60 + second;
            if (sec == 0)
            {
                // A zero duration shakes the control instead of starting, and the overlay stays
                // open.
                Tool.WindowShiver(this, Width / 2.0, Height / 2.0);
                return;
            }
            bg.Close();
            // Only the first TimeRunning window found is reset; a new one is created only when
            // none exists.
            foreach (Window w in Application.Current.Windows)
            {
                TimeRunning running = w as TimeRunning;
                if (running != null)
                {
                    running.ReSetTime(sec);
                    return;
                }
            }
            new TimeRunning(sec, m_parent);
        }
    }
}
