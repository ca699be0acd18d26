/*
 * Shows the result page of a running tablet question and lets the teacher pull, restart, minimize
 * to the course window's tip, go full screen or close. A static instance field tracks the open
 * window: the constructor sets it and the Closed handler clears it. That handler also detaches
 * from the tip, resets the shared tips status and disposes the browser. Restart closes this window
 * and opens a new TempSubject confirmation of the same type.
 */
using CefSharp;
using FendaRio.Common;
using FendaRio.Controls.TempItems.WritingSubject;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.views;
using System.Windows;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 进行中的平板随堂练习：显示作答结果页，收取后可重新出题。最小化时由上课窗口的tips重新打开。
    /// </summary>
    public partial class PractisingSubject : Window, ITempSubject
    {
        private static PractisingSubject instance = null;

        public static PractisingSubject GetCurrentInstance()
        {
            return instance;
        }

        /// <summary>
        /// 没有进行中的练习时为Collapsed
        /// </summary>
        public static Visibility GetCurrentInstanceVisible()
        {
            // A minimized question reports Hidden, because minimizing only hides the window.
            return instance == null ? Visibility.Collapsed : instance.Visibility;
        }

        /// <summary>
        /// PUSH while answers are open and PULL after a successful pull. This decides what btnPull
        /// does.
        /// </summary>
        public SubjectStatus status = SubjectStatus.PUSH;

        private WindowCourse m_parent = null;
        private PRACTICE_TYPE m_type;
        private string m_ansId = "";
        private RandomAnswerViewModel model = null;

        public PractisingSubject(WindowCourse p, PRACTICE_TYPE type, string ansId)
        {
            InitializeComponent();
            instance = this;
            m_parent = p;
            m_type = type;
            m_ansId = ansId;
            title.Text = type == PRACTICE_TYPE.MULTICHOICE ? "多选题" : "单选题";
            webBrowser.Address = UrlList.GetH5Result(ansId, 100);
            this.Owner = p;

            // 上课窗口的tips记录进行中的练习，PadAnswerControl据此显示“进行中”的按钮
            model = m_parent.tips.DataContext as RandomAnswerViewModel;
            model.StatusType = TEMP_STATUS_TYPE.HasPush;
            model.PracticeType = type;
            m_parent.tips.evClickThis += OnClickTips;
            // The tip outlives this window, so the handler is detached here. Otherwise a later tip
            // click would call Show on a closed window, which WPF rejects with
            // InvalidOperationException.
            this.Closed += delegate
            {
                instance = null;
                m_parent.tips.evClickThis -= OnClickTips;
                m_parent.tips.Visibility = Visibility.Collapsed;
                model.StatusType = TEMP_STATUS_TYPE.NoPush;
                webBrowser.Dispose();
            };
        }

        private void OnClickTips()
        {
            m_parent.tips.Visibility = Visibility.Collapsed;
            Show();
            Tool.SetTimeTopmost(this);
        }

        /// <summary>
        /// One handler serves all four buttons and tells them apart by sender.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnPull)
            {
                if (status == SubjectStatus.PUSH)
                    Pull();
                else
                    ReSatrt();
            }
            else if (sender == btnMin)
            {
                Hide();
                m_parent.tips.Visibility = Visibility.Visible;
            }
            else if (sender == btnMax)
            {
                // 结果页移到全屏窗口，全屏窗口缩小时再放回grid
                MaxWritingWindow max = new MaxWritingWindow(null, this);
                // The browser leaves grid before joining the full-screen view, because an element
                // can have only one parent.
                grid.Children.Remove(webBrowser);
                max.choiceView.Children.Add(webBrowser);
                Hide();
                max.Show();
                Tool.SetTimeTopmost(max);
            }
            else if (sender == btnClose)
            {
                CloseWin();
            }
        }

        /// <summary>
        /// 收取作答，成功后结果页显示收取状态
        /// </summary>
        private void Pull()
        {
            // Disabled while the request is in flight so a second click cannot send another pull.
            // It is re-enabled on either outcome.
            btnPull.IsEnabled = false;
            PullSubject pull = new PullSubject(m_ansId, m_parent.Course.ClassBagid);
            pull.SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    btnPull.IsEnabled = true;
                    if (s == 0 && i == 0)
                    {
                        status = SubjectStatus.PULL;
                        model.StatusType = TEMP_STATUS_TYPE.HasPull;
                        btnPull.Content = "重新出题";
                        // The page's QuesCollect script is called instead of reloading the URL.
                        webBrowser.ExecuteScriptAsync("QuesCollect()");
                    }
                    else
                    {
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("收取失败，请检查网络后重试");
                    }
                });
            });
        }

        public void OnExpandValueChange(double value)
        {
            // The value is a percentage, so 80 becomes ZoomPage(0.8).
            webBrowser.ExecuteScriptAsync("ZoomPage(" + value / 100 + ")");
        }

        /// <summary>
        /// 结束这道练习，重新发布一道同类型的
        /// </summary>
        public void ReSatrt()
        {
            // Close runs first so its Closed handler clears instance and resets the tips status
            // before the confirmation window is created.
            Close();
            TempSubject subject = new TempSubject(m_parent, m_type);
            subject.bg.Visibility = Visibility.Visible;
            subject.Show();
        }

        public void CloseWin()
        {
            Close();
        }

        public string GetAnsId()
        {
            return m_ansId;
        }
    }
}
