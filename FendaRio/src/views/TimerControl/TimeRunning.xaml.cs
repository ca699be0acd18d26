/*
 * Shows a countdown clock in a topmost window, driven by a one-second System.Timers.Timer whose
 * ticks are posted onto the UI thread. Each tick re-parents the window under a visible practice or
 * writing window. Unless paused, it also lowers the remaining seconds and redraws four digit
 * images. On reaching zero it hides itself, closes any enlarged MaxTime view and opens a TimeEnd
 * window. While the window is hidden through close, the remaining time is copied into the parent's
 * timerName text, and the top and bottom rows auto-hide after five ticks without mouse activity.
 */
using FendaRio.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FendaRio.views.TimerControl
{
    public partial class TimeRunning : Window
    {
        /// <summary>
        /// Remaining seconds; lowered once per tick while start is true, and never taken below zero
        /// because the zero tick stops the timer instead of decrementing.
        /// </summary>
        int secCount = 0;
        public bool timeRunning = true;
        public WindowCourse m_parent = null;
        System.Timers.Timer ReduceTime = new System.Timers.Timer(1000);//计时对象
        /// <summary>
        /// Ticks left before rows 0 and 2 collapse; ReSetTime, clicks and mouse movement put it
        /// back to 5.
        /// </summary>
        int showtime = 5;
        /// <summary>
        /// Digits of secCount as tens of minutes, minutes, tens of seconds and seconds, filled by
        /// SetShowNum and read by SetParentTimeText and SetMaxWinNum, so SetShowNum must run before
        /// either of those.
        /// </summary>
        int[] num;
        /// <summary>
        /// Pause flag: false keeps the timer ticking but freezes secCount.
        /// </summary>
        public bool start=true;

        MaxTime maxWin = null;
        public TimeRunning(int _sec, WindowCourse p)
        {
            InitializeComponent();
            this.Topmost = true;
            m_parent = p;
            // The Elapsed handler is attached before ReSetTime starts the timer, so the first tick
            // already has a handler.
            InitTimer();
            ReSetTime(_sec);
        }

        public void ReSetTime( int _sec)
        {
            start = true;
            stopImg.Source =new System.Windows.Media.Imaging.BitmapImage(new Uri("/res/images/timetick/暂停.png", UriKind.Relative));
            showtime = 5;
            ShowRows();
            Show();
            secCount = _sec;
            SetShowNum();
            timeRunning = true;
            ReduceTime.Start();
        }

        private void InitTimer()
        {
            this.ReduceTime.Elapsed += new System.Timers.ElapsedEventHandler(ReduceTime_Elapsed);
            ReduceTime.Enabled = true;
        }

        private void SetThisTop()
        {

            foreach (Window window in App.Current.Windows)
            {
                // A visible name-list overlay takes precedence: the timer keeps its current owner
                // and skips taking focus.
                if (window.GetType().Equals(typeof(Controls.NameListBackground)))
                {
                    Controls.NameListBackground nlb = window as Controls.NameListBackground;
                    if (nlb.Visibility == Visibility.Visible)
                        return;
                }
            }


            // The first visible window of the three kinds below becomes the owner. Every window of
            // any other type met in the loop, including those enumerated before that match, calls
            // Tool.ReSetTimeOwner instead.
            foreach (var w in App.Current.Windows)
            {
                if (w is Controls.TempItems.PenRandomChoiceHadPublish)
                {
                    Controls.TempItems.PenRandomChoiceHadPublish p = w as Controls.TempItems.PenRandomChoiceHadPublish;
                    if (p.Visibility == Visibility.Visible)
                    {
                       Common.Tool.SetWindowOwner(this, p);
                        break;
                    }
                }
                else if (w is Controls.TempItems.PractisingSubject)
                {
                    Controls.TempItems.PractisingSubject p = w as Controls.TempItems.PractisingSubject;
                    if (p.Visibility == Visibility.Visible)
                    {
                        Common.Tool.SetWindowOwner(this, p);
                        break;
                    }
                }
                else if (w is Controls.TempItems.WritingSubject.PenWritingControl)
                {
                    Controls.TempItems.WritingSubject.PenWritingControl p = w as Controls.TempItems.WritingSubject.PenWritingControl;
                    if (p.Visibility == Visibility.Visible)
                    {
                        Common.Tool.SetWindowOwner(this, p);
                        break;
                    }
                }
                else
                    Tool.ReSetTimeOwner();
            }

            this.Focus();
        }


        private void ReduceTime_Elapsed(object sender, System.Timers.ElapsedEventArgs e)//计时方法
        {
           
          // Elapsed is raised on a thread-pool thread, so all UI work is posted to this window's
          // dispatcher.
          this.Dispatcher.InvokeAsync(() =>
            {
                SetThisTop();
                if (secCount == 0)
                {
                    ReduceTime.Stop();
                    timeRunning = false;
                    this.Visibility = Visibility.Collapsed;
                    if (maxWin != null)
                    {
                        // Restores the grey digit colour that max_MouseLeftButtonDown replaced
                        // with white.
                        ChangeNumColor(Color.FromRgb(0x66, 0x66, 0x66));
                        maxWin.Close();
                    }
                    TimeEnd end = new TimeEnd(m_parent);
                }
                else
                {
                    if (start == true)
                    {
                        secCount--;
                        SetShowNum();
                        SetParentTimeText();
                    }
                    HiddenUpDown();
                }

            });

        }
        private void HiddenUpDown()
        {
            if (row0.Visibility == Visibility.Visible && row2.Visibility == Visibility.Visible)
            {
                // Counts down only while both rows are shown, so once they collapse showtime stays
                // at 0 until something shows them again.
                showtime--;
                if (showtime == 0)
                {
                    row0.Visibility = Visibility.Collapsed;
                    row2.Visibility = Visibility.Collapsed;
                }
            }

        }

        private void SetParentTimeText()
        {
            // The parent shows the remaining time only while this window is not visible, for
            // example after close; otherwise it shows its default label.
            if (this.Visibility != Visibility.Visible && secCount >= 0)
            {

                m_parent.timerName.Text = string.Format("{0}{1}:{2}{3}", num[0], num[1], num[2], num[3]);

            }

            else
                m_parent.timerName.Text = "计时器";
        }

        private void SetShowNum()
        {
            // Example: 754 seconds gives 1, 2, 3, 4, drawn as 12:34; num[0] exceeds 9 once
            // secCount reaches 6000.
            num = new int[] { secCount / 600, (secCount % 600) / 60, (secCount % 600 % 60) / 10, (secCount % 600 % 60 % 10) };
            min0.Source = (DrawingImage)this.FindResource("Num" + num[0]);
            min1.Source = (DrawingImage)this.FindResource("Num" + num[1]);
            sec0.Source = (DrawingImage)this.FindResource("Num" + num[2]);
            sec1.Source = (DrawingImage)this.FindResource("Num" + num[3]);
            colon.Source = (DrawingImage)this.FindResource("Colon");
            if (maxWin != null)
                SetMaxWinNum();
        }
        private void ShowRows()
        {
            row0.Visibility = Visibility.Visible;
            row2.Visibility = Visibility.Visible;
        }
        Point lastPoint;

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowRows();
            showtime = 5;
            e.Handled = true;

        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {


        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            Point currPoint = e.GetPosition(this);

            // Move events that report an unchanged position are ignored, so only real movement
            // shows the rows again.
            if (lastPoint != currPoint)
            {
                lastPoint = currPoint;
                showtime = 5;
                ShowRows();
            }
            // Dragging is skipped while the pointer is over any of the four buttons, so pressing
            // one does not start a window drag.
            if (e.LeftButton == MouseButtonState.Pressed && !close.IsMouseOver && !max.IsMouseOver && !reStart.IsMouseOver && !stopImg.IsMouseOver)
                this.DragMove();
            e.Handled = true;
        }

        public void ReSet()
        {
            // Stops and hides this timer, then opens a new StartTimer for the same parent; this
            // instance remains and can be started again through ReSetTime.
            m_parent.timerName.Text = "计时器";
            ReduceTime.Stop();
            timeRunning = false;
            this.Visibility = Visibility.Hidden;
            StartTimer start = new StartTimer(m_parent);
            start.Showbg();
        }
        private void reStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ReSet();
        }

        public void StopAndStart()
        {
            // Pausing does not stop ReduceTime. Resuming calls Start anyway, which leaves a
            // running timer running.
            if (start == true)
            {
                start = false;
                stopImg.Source = new BitmapImage(new Uri("/res/images/timetick/播放.png", UriKind.Relative));
            }
            else
            {
                ReduceTime.Start();
                start = true;
                stopImg.Source = new BitmapImage(new Uri("/res/images/timetick/暂停.png", UriKind.Relative));
            }


        }

        private void stopImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StopAndStart();
        }

        public void ChangeNumColor(Color c)
        {
            // Writes an application-level resource, so every element that uses colorkey as a
            // dynamic resource changes colour, not only this window.
            App.Current.Resources["colorkey"] = c;
        }
        public void SetMaxWinNum()
        {
            // Uses the white digit set with the same num values as the small display.
            maxWin.min0.Source = (DrawingImage)this.FindResource("WhiteNum" + num[0]);
            maxWin.min1.Source = (DrawingImage)this.FindResource("WhiteNum" + num[1]);
            maxWin.sec0.Source = (DrawingImage)this.FindResource("WhiteNum" + num[2]);
            maxWin.sec1.Source = (DrawingImage)this.FindResource("WhiteNum" + num[3]);
            maxWin.colon.Source = (DrawingImage)this.FindResource("WhiteColon");
        }
        private void max_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeNumColor(Color.FromRgb(255, 255, 255));
            // Each click creates a new MaxTime, and maxWin keeps only the latest one.
            maxWin = new MaxTime(this);
            SetMaxWinNum();
         
            maxWin.Owner = this;
            maxWin.Show();
        }

        private void close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Hiding comes first so that SetParentTimeText switches the parent to showing the
            // remaining time.
            SetParentTimeText();

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops further ticks once the window is unloaded.
            ReduceTime.Stop();
        }



    }
}
