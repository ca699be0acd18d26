/*
 * Shows a window that reflects a TimeRunning's pause state with an image and forwards clicks to
 * it. Clicking the stop image toggles the parent and refreshes the image. Any other wired element
 * turns the parent's numbers gray and closes this window, and anything other than min also resets
 * the parent.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FendaRio.views.TimerControl
{
    /// <summary>
    /// MaxTime.xaml 的交互逻辑
    /// </summary>
    public partial class MaxTime : Window
    {
        /// <summary>
        /// The constructor dereferences this at once, so the parent passed in must not be null.
        /// </summary>
        TimeRunning m_parent = null; 
        public MaxTime(TimeRunning p)
        {
            InitializeComponent();
            m_parent = p;
            // Runs after InitializeComponent so the stop element already exists.
            SetStopOrStartImg();
        }

        /// <summary>
        /// 根据当前情况设置显示图片
        /// </summary>
        private void SetStopOrStartImg()
        {
            if(m_parent.start)
                stop.Source = new BitmapImage(new System.Uri("/res/images/timetick/全屏暂停.png", System.UriKind.Relative));
            else
                stop.Source = new BitmapImage(new System.Uri("/res/images/timetick/全屏播放.png", System.UriKind.Relative));
        }

        /// <summary>
        /// 响应操作
        /// </summary>
        private void Common_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(sender == min)
            {
                m_parent.ChangeNumColor(Color.FromRgb(0x66, 0x66, 0x66));
                this.Close();
            }
            else if(sender == stop)
            {
                m_parent.StopAndStart();
                // Re-reads start after the toggle so the image matches the parent's new state.
                SetStopOrStartImg();
            }
            else
            {
                m_parent.ChangeNumColor(Color.FromRgb(0x66, 0x66, 0x66));
                this.Close();
                // Called after Close, so the parent is reset while this window is already closing.
                m_parent.ReSet();
            }
        }
    }
}
