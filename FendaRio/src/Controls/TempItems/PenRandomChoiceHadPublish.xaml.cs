/*
 * Runs a published paper-pen choice question in a small window. It announces the answer id to the
 * pen manager through the messenger, counts elapsed time and shows the result page. On pull it
 * stops the pens and reloads that page. After a pull the pull button restarts instead. Restart and
 * close both go through End. The full-screen view borrows this window's browser control rather
 * than creating another.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using FendaRio.Common;
using FendaRio.Controls.TempItems.WritingSubject;
using FendaRio.Models;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.views;
using GalaSoft.MvvmLight.Messaging;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 已发布的纸笔随堂选择题：作答用时、结果页（收取前实时显示作答情况），收取、重新作答、全屏和关闭。
    /// 由WindowCourse.CreatePenChoice建立，保存在WindowCourse.penChoice。
    /// </summary>
    public partial class PenRandomChoiceHadPublish : Window, ITempSubject
    {
        /// <summary>
        /// 全屏窗口，没有全屏时为null
        /// </summary>
        public MaxWritingWindow maxWin = null;

        private WindowCourse m_parent = null;
        private ClassPackageModel DataPackage = null;
        private PenRandomChoice choice = null;
        private RbControlManager rbManager = RbControlManager.CreateInstance();
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Set when the object is built, so the clock counts from construction.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        /// <summary>
        /// True only after a successful pull. It turns the pull button into restart.
        /// </summary>
        private bool bPull = false;

        public PenRandomChoiceHadPublish(WindowCourse p, ClassPackageModel model, PenRandomChoice _choice)
        {
            InitializeComponent();
            m_parent = p;
            DataPackage = model;
            choice = _choice;
            title.Text = choice.title.Text;
            webBrowser.Address = UrlList.GetH5Result(model.AnsID, 100);

            // The tips view model is optional: with another DataContext its status is left
            // untouched.
            RandomAnswerViewModel vm = m_parent.tips.DataContext as RandomAnswerViewModel;
            if (vm != null)
            {
                vm.PracticeType = choice.Type;
                vm.StatusType = TEMP_STATUS_TYPE.HasPush;
            }
            // Cleared again by End or by a successful pull.
            m_parent.remenberRandomModel = model;
            // 手写板开始作答这道选择题，交来的答案按它的AnsID提交
            Messenger.Default.Send(new CmdMessagePack(GetType(), typeof(RbControlManager), model.AnsID, true), "CLASSID");

            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += (sender, e) =>
            {
                // Elapsed time is recomputed from startTime on every tick, so a late tick does not
                // make the display drift.
                timeText.Text = Tool.ParseSecondToTimeString((int)(DateTime.Now - startTime).TotalSeconds);
            };
            timer.Start();

            Owner = m_parent;
            Show();
            Tool.SetTimeTopmost(this);
        }

        public string GetAnsId()
        {
            return DataPackage.AnsID;
        }

        public void OnExpandValueChange(double value)
        {
            // Script calls are skipped until the browser is initialized. The value is a
            // percentage, so 150 is sent as ZoomPage(1.5).
            if (webBrowser.IsBrowserInitialized)
                webBrowser.ExecuteScriptAsync("ZoomPage(" + value / 100 + ")");
        }

        /// <summary>
        /// 结束本题，再发布一道同类型的题
        /// </summary>
        public void ReSatrt()
        {
            End();
            choice.SatrAnswer();
        }

        /// <summary>
        /// 结束本题，关闭窗口和发布对话框
        /// </summary>
        public void CloseWin()
        {
            End();
            choice.bg.Close();
        }

        private void End()
        {
            timer.Stop();
            rbManager.EndSubject(DataPackage.AnsID);
            // The course window's shared fields are reset only if they still point here, so ending
            // an older question leaves a newer one's state intact.
            if (m_parent.penChoice == this)
            {
                m_parent.penChoice = null;
                m_parent.remenberRandomModel = null;
                RandomAnswerViewModel vm = m_parent.tips.DataContext as RandomAnswerViewModel;
                if (vm != null)
                    vm.StatusType = TEMP_STATUS_TYPE.NoPush;
            }
            Close();
        }

        /// <summary>
        /// 收取：手写板停止作答；已收取时为重新作答
        /// </summary>
        private void btnPull_Click(object sender, RoutedEventArgs e)
        {
            if (bPull)
            {
                ReSatrt();
                return;
            }
            PullSubject pull = new PullSubject(DataPackage.AnsID, m_parent.Course.ClassBagid);
            pull.SendAsync((int status, int code, object ret) =>
            {
                // The result is applied through this window's Dispatcher, so every UI update runs
                // on its thread.
                Dispatcher.InvokeAsync(() =>
                {
                    // Only status 0 with code 0 counts as success. Otherwise nothing changes
                    // except a toast, and the button can pull again.
                    if (status == 0 && code == 0)
                    {
                        bPull = true;
                        timer.Stop();
                        rbManager.StopAnswer(DataPackage.AnsID);
                        statusText.Text = "已收取";
                        btnPull.Content = "重新作答";
                        m_parent.remenberRandomModel = null;
                        RandomAnswerViewModel vm = m_parent.tips.DataContext as RandomAnswerViewModel;
                        if (vm != null)
                            vm.StatusType = TEMP_STATUS_TYPE.HasPull;
                        // Assigning the result URL again makes the browser fetch the page anew
                        // after the pull.
                        webBrowser.Address = UrlList.GetH5Result(DataPackage.AnsID, 100);
                    }
                    else
                    {
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("收取失败，请检查网络后重试");
                    }
                });
            });
        }

        /// <summary>
        /// 全屏：结果页移到全屏窗口，全屏窗口缩小时再移回PullView
        /// </summary>
        private void btnMax_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            maxWin = new MaxWritingWindow(null, this);
            // Nulled when the full-screen window closes, so maxWin is non-null only while one is
            // open.
            maxWin.Closed += (s, args) => maxWin = null;
            // A WPF element can have only one parent, so the browser leaves PullView before it
            // joins the full-screen view.
            PullView.Children.Remove(webBrowser);
            maxWin.choiceView.Children.Add(webBrowser);
            // 全屏窗口的发布按钮在选择题上是“重新答题”
            maxWin.IsPublish = SubjectStatus.PULL;
            maxWin.Owner = m_parent;
            // Hidden rather than closed, so the timer and this window's state survive while full
            // screen is showing.
            Visibility = Visibility.Hidden;
            maxWin.Show();
        }

        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseWin();
        }
    }
}
