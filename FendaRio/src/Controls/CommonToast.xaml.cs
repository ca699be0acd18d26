/*
 * A WPF pop-up window shows a short message with a success, failure or warning icon and closes
 * itself three seconds after it is shown. Each public Show method sets the colors, splits the
 * text, sets the icon, shows the window and starts the one-shot timer. The timer raises Elapsed
 * off the UI thread, so the close is passed back to the window's dispatcher.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using FendaRio.Common;

namespace FendaRio.Controls
{
    /// <summary>
    ///     提示框
    /// </summary>
    public partial class CommonToast : Window
    {
        /// <summary>
        /// One-shot timer, started by each Show method and stopped just before the window closes.
        /// </summary>
        private readonly Timer _time = new Timer();

        public CommonToast()
        {
            this.InitializeComponent();
            this.InitTime();
        }

        private void InitTime()
        {
            this._time.Enabled = false;
            this._time.Interval = 3000;
            // With AutoReset false, Elapsed fires once per start, so Close runs a single time.
            this._time.AutoReset = false;
            this._time.Elapsed += this.TimerElapsed;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Close must run on the window's own thread, so it is queued through the dispatcher.
            this.Dispatcher.InvokeAsync(
                delegate
                {
                    this._time.Enabled = false;
                    this._time.Stop();
                    this.Close();
                });
        }

        private void ShowText(string text)
        {
            // 大于250显示两行
            if ((text.Contains(',') || text.Contains('，')) && text.Length * 16 > 250)
            {
                this.msg.Text = text.Substring(0, text.IndexOf(text.Contains(',') ? ',' : '，') + 1);
                this.wrapmsg.Text = text.Substring(text.IndexOf(text.Contains(',') ? ',' : '，') + 1);
                this.wrapmsg.Visibility = Visibility.Visible;
            }
            else
            {
                this.msg.Text = text;
                this.wrapmsg.Visibility = Visibility.Collapsed;
            }
        }

        public void ShowToastSuccess(string msg)
        {
            this.ModifyBgColor();
            this.ShowText(msg);
            this.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Res/images/MainViews/成功图标_小.png", UriKind.Relative));
            this.Show();
            this._time.Enabled = true;
            this._time.Start();
        }

        public void ShowToastFail(string msg)
        {
            this.ModifyBgColor();
            this.ShowText(msg);
            this.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Res/images/MainViews/错误图标_小.png", UriKind.Relative));
            this.Show();
            this._time.Enabled = true;
            this._time.Start();
        }

        public void ShowToastWarn(string msg)
        {
            this.ModifyBgColor();
            this.ShowText(msg);
            this.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Res/images/MainViews/消息图标_小.png", UriKind.Relative));
            this.Show();
            this._time.Enabled = true;
            this._time.Start();
        }


        private void ModifyBgColor()
        {
            // The colors change only when that window exists; otherwise the XAML defaults stay.
            if (WindowManager.IsExistSubjectMaxWindow() == false)
            {
                return;
            }

            this.border.Background = Tool.GetColorByHex("#B2000000");
            this.msg.Foreground = Tool.GetColorByHex("#FFFFFF");
            this.wrapmsg.Foreground = Tool.GetColorByHex("#FFFFFF");
        }

    }
}
