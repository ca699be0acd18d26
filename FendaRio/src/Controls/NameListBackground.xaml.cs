/*
 * Full-screen backdrop window sized to the primary screen, onto which a child control can be
 * centred. Each time it is activated it becomes owner of every open TimeRunning window, so the
 * timers stay in front of it. When it is hidden, unloaded or closing, it hands each timer back to
 * its m_parent.
 */
using FendaRio.Common;
using FendaRio.views;
using FendaRio.views.TimerControl;
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.Controls
{
    /// <summary>
    /// NameListBackground.xaml 的交互逻辑
    /// </summary>
    public partial class NameListBackground : Window
    {
        public NameListBackground()
        {
            InitializeComponent();
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.Width = SystemParameters.PrimaryScreenWidth;
            back.Width = SystemParameters.PrimaryScreenWidth;
            back.Height = SystemParameters.PrimaryScreenHeight;
            this.IsVisibleChanged += NameListBackground_IsVisibleChanged;
            this.Unloaded += (sender, e) =>
            {
                ReSetTimeOwner();
            };
            this.Closing += (sender, e)=> {
                ReSetTimeOwner();
            };
            this.Activated +=(sender,e)=> {
                SetTimeTopmost();
            };

        }

        private void NameListBackground_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding triggers the reset, while becoming visible waits for Activated to take
            // over the timers.
            if (this.Visibility != Visibility.Visible)
                ReSetTimeOwner();
        }

        public void SetChildToCenter(UserControl ctrl)
        {
            // Uses the control's explicit Width and Height, so a 400-wide control on a 1920-wide
            // back canvas gets Left 760.
            Canvas.SetLeft(ctrl, (this.back.Width - ctrl.Width) / 2);
            Canvas.SetTop(ctrl, (this.back.Height - ctrl.Height) / 2);
        }

        public  void SetTimeTopmost()
        {
            // Runs on every activation, so a timer opened later is picked up the next time this
            // window is activated.
            foreach (var obj in System.Windows.Application.Current.Windows)
            {
                TimeRunning timeRun = obj as TimeRunning;
                if (timeRun != null)
                {
                    Tool.SetWindowOwner(timeRun, this);
                    timeRun.Focus();
                }
            }
        }
        public void ReSetTimeOwner()
        {
            foreach (var obj in System.Windows.Application.Current.Windows)
            {
                TimeRunning timeRun = obj as TimeRunning;
                if (timeRun != null)
                {
                    // Returns ownership to the window stored in each timer's m_parent.
                    Tool.SetWindowOwner(timeRun, timeRun.m_parent);
                }
            }
        }
    }
}
