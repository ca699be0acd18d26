/*
 * Runs one published handwriting question for the paper pens of every student mapped at publish
 * time. The constructor only prepares two timers. Start, called after publishing succeeds, builds
 * the full-screen window and the student cards, registers for stop messages and starts pens and
 * timers. Every 41 ms the point queue is drained into per-student lists, and only the selected
 * student is drawn live. A student is submitted on their stop message or at pull, and their later
 * points are ignored. End tears everything down for close and restart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.views;
using Drawing = FendaRio.PaperPen.Drawing;
using GalaSoft.MvvmLight.Messaging;

namespace FendaRio.Controls.TempItems.WritingSubject
{
    /// <summary>
    /// 纸笔随堂手写题的作答窗口（小窗口）和它的全屏窗口（maxControl）：
    /// 学生用笔书写时实时显示，学生按确定键即提交，老师收取后结束，可重新答题。
    /// 全屏窗口左边是选中学生的笔迹，右边是学生列表。
    /// </summary>
    public partial class PenWritingControl : Window
    {
        /// <summary>
        /// 全屏作答窗口，题目发布成功后才有
        /// </summary>
        public MaxWritingWindow maxControl = null;

        private WindowCourse m_winCourse = null;
        private RbControlManager rbManager = RbControlManager.CreateInstance();
        /// <summary>
        /// Empty until Start. End relies on this to skip ending a subject that was never published.
        /// </summary>
        private string m_ansId = "";
        private DateTime startTime;
        private bool bPull = false;
        private DispatcherTimer pointTimer = new DispatcherTimer();
        private DispatcherTimer clockTimer = new DispatcherTimer();
        /// <summary>
        /// models, cards and stuPoints are filled together in BuildView and share the same uid
        /// keys. submitted only ever holds keys of models.
        /// </summary>
        private Dictionary<string, PaperPenModel> models = new Dictionary<string, PaperPenModel>();
        private Dictionary<string, PenSmallCard> cards = new Dictionary<string, PenSmallCard>();
        private Dictionary<string, List<RobotPoint>> stuPoints = new Dictionary<string, List<RobotPoint>>();
        private HashSet<string> submitted = new HashSet<string>();
        /// <summary>
        /// The uid whose strokes the left pane shows, or null until the first Select.
        /// </summary>
        private string selUid = null;
        private Drawing drawing = null;

        public PenWritingControl(WindowCourse winCourse)
        {
            InitializeComponent();
            m_winCourse = winCourse;
            Owner = winCourse;
            // Timers are configured here but started only by Start, once an answer id exists.
            pointTimer.Interval = TimeSpan.FromMilliseconds(41);
            pointTimer.Tick += OnPointTimer;
            clockTimer.Interval = TimeSpan.FromSeconds(1);
            clockTimer.Tick += OnClockTimer;
        }

        public string GetAnsId()
        {
            return m_ansId;
        }

        /// <summary>
        /// 题目已发布：列出与手写板匹配的学生，手写板开始作答，打开全屏作答窗口
        /// </summary>
        public void Start(string ansId)
        {
            m_ansId = ansId;
            startTime = DateTime.Now;
            RandomAnswerViewModel vm = m_winCourse.tips.DataContext as RandomAnswerViewModel;
            if (vm != null)
            {
                vm.PracticeType = PRACTICE_TYPE.HANDWRITE;
                vm.StatusType = TEMP_STATUS_TYPE.HasPush;
            }

            // The full-screen window must exist before BuildView and OnClockTimer, because both
            // write into it.
            maxControl = new MaxWritingWindow(this, null);
            maxControl.Owner = m_winCourse;
            maxControl.title.Text = "手写题";
            maxControl.runningStatus.Text = "进行中";
            BuildView();

            // Registration comes before the pens are told to start, so a stop message cannot
            // arrive before there is a listener.
            Messenger.Default.Register<CmdMessagePack>(this, "UPDATE_ANSWERTIME", (pack) =>
            {
                Dispatcher.InvokeAsync(() => OnUpdateAnswerTime(pack));
            });
            Messenger.Default.Send(new CmdMessagePack(GetType(), typeof(RbControlManager), ansId, false), "CLASSID");
            rbManager.StartAnswer();
            pointTimer.Start();
            clockTimer.Start();
            // Called directly so the labels show zero time and 0 of N at once, rather than after
            // the first tick.
            OnClockTimer(null, null);
            maxControl.Show();
        }

        /// <summary>
        /// 全屏窗口：左边画选中学生的笔迹，右边每个学生一张小卡片
        /// </summary>
        private void BuildView()
        {
            Border paper = new Border();
            paper.Background = Brushes.White;
            paper.Height = 760;
            Canvas drawCanvas = new Canvas();
            drawCanvas.ClipToBounds = true;
            paper.Child = drawCanvas;
            maxControl.ViewGrid.Children.Add(paper);
            Grid.SetColumn(paper, 0);
            drawing = new Drawing(drawCanvas, Angle._270, App.gIniConfig.robot.width, App.gIniConfig.robot.height, 0, 270);

            StackPanel list = new StackPanel();
            maxControl.ViewGrid.Children.Add(list);
            Grid.SetColumn(list, 2);
            // Iterates over a copy of the mapping values. Students mapped later get no card, and
            // their points are dropped.
            foreach (mappingInfo info in new List<mappingInfo>(rbManager.dicMappingRef.Values))
            {
                PaperPenModel model = new PaperPenModel();
                model.Uid = info.uid;
                model.Nicename = info.username;
                model.Statu_type = PENSTATU_TYPE.UnSubmit;
                models[info.uid] = model;
                stuPoints[info.uid] = new List<RobotPoint>();

                PenSmallCard card = new PenSmallCard();
                card.DataContext = model;
                card.Height = 48;
                card.Margin = new Thickness(0, 0, 0, 8);
                card.MouseLeftButtonUp += (sender, e) => Select(model.Uid);
                cards[info.uid] = card;
                list.Children.Add(card);
            }
            // The first key in the dictionary's enumeration is selected, so the left pane shows
            // someone whenever a student exists.
            if (models.Count > 0)
                Select(new List<string>(models.Keys)[0]);
        }

        /// <summary>
        /// 左边改画这个学生的笔迹
        /// </summary>
        private void Select(string uid)
        {
            // Every uid passed in is a models key, so cards, models and stuPoints all contain it.
            // Only the previous selection needs a check.
            if (selUid != null && cards.ContainsKey(selUid))
                cards[selUid].stuBorder.BorderBrush = Brushes.LightGray;
            selUid = uid;
            cards[uid].stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(158, 199, 255));
            maxControl.title.Text = "手写题  " + models[uid].Nicename;
            // The canvas is cleared and the student's stored points are replayed in arrival order
            // to redraw their strokes.
            drawing.myControl.Children.Clear();
            foreach (RobotPoint p in stuPoints[uid])
                drawing.recvData(p.bIndex, p.bPenStatus, p.bx, p.by, p.bPress);
        }

        /// <summary>
        /// 取出手写板送来的笔点，记在学生名下；已提交的学生不再记
        /// </summary>
        private void OnPointTimer(object sender, EventArgs e)
        {
            var queue = PackPointTool.GetPacklistQueue(m_ansId);
            // A null queue means there is nothing to read for this answer id on this tick.
            if (queue == null) return;
            CmdMessagePack pack;
            while (queue.TryDequeue(out pack))
            {
                RobotPoint point = pack.msg as RobotPoint;
                if (pack.FromClass != typeof(RbControlManager) || point == null)
                    continue;
                // Points from students without a card, or already submitted, are dropped, so a
                // submitted answer cannot grow. Other students' points are stored and drawn only
                // once selected.
                if (!stuPoints.ContainsKey(pack.id) || submitted.Contains(pack.id))
                    continue;
                stuPoints[pack.id].Add(point);
                if (pack.id == selUid)
                    drawing.recvData(point.bIndex, point.bPenStatus, point.bx, point.by, point.bPress);
            }
        }

        private void OnClockTimer(object sender, EventArgs e)
        {
            textingTime.Text = Tool.ParseSecondToTimeString((int)(DateTime.Now - startTime).TotalSeconds);
            // Shows submitted over listed students, so 3 of 25 gives "3/25". Both windows get the
            // same text.
            textingNumber.Text = submitted.Count + "/" + models.Count;
            maxControl.textingTime.Text = textingTime.Text;
            maxControl.textingNumber.Text = textingNumber.Text;
        }

        /// <summary>
        /// 学生按确定键（"stop"，id为"AnsID:uid"）提交
        /// </summary>
        private void OnUpdateAnswerTime(CmdMessagePack pack)
        {
            // For example, an id of "abc:1001" splits into answer id abc and uid 1001. Any other
            // number of parts, or another answer id, is ignored.
            if (pack.msg.ToString() != "stop") return;
            var arr = pack.id.Split(':');
            if (arr.Length != 2 || arr[0] != m_ansId) return;
            // Unknown or already submitted students are skipped, so repeated stops submit only
            // once.
            if (models.ContainsKey(arr[1]) && !submitted.Contains(arr[1]))
                Submit(arr[1]);
        }

        /// <summary>
        /// 交一个学生的笔迹（作答步骤的点串）和用时
        /// </summary>
        private void Submit(string uid)
        {
            // Added first, so OnPointTimer drops any later points and no other path can submit
            // this student again.
            submitted.Add(uid);
            // Counted from Start: 95 seconds is sent as "95" and shown through
            // ParseSecondToTimeString.
            int duration = (int)(DateTime.Now - startTime).TotalSeconds;
            PaperPenModel model = models[uid];
            model.Duration = duration.ToString();
            model.ShowDuration = Tool.ParseSecondToTimeString(duration);
            model.Statu_type = PENSTATU_TYPE.Submited;
            // steps holds one step, a copy of the student's points, and is passed by reference to
            // the converter.
            List<object> steps = new List<object> { new List<RobotPoint>(stuPoints[uid]) };
            string ans = Tool.ConvertRobotPointToSting(ref steps);
            ProtocolTempPracticeSubmit submit = new ProtocolTempPracticeSubmit(m_ansId, ans, model.Duration, "js", uid);
            submit.SendAsync((int s, int i, object ret) =>
            {
                // Send failures are only logged, and the card already shows the student as
                // submitted.
                if (s != 0 || i != 0)
                    logHelper.Error(GetType(), m_ansId + "手写题" + uid + "提交失败：" + s + "," + i, null);
            });
            OnClockTimer(null, null);
        }

        /// <summary>
        /// 收取：手写板停止作答，写过的学生都提交，没写的记为未作答
        /// </summary>
        public void OnPull()
        {
            // Pulling again after a successful pull does nothing, because the button turns that
            // case into restart.
            if (bPull) return;
            PullSubject pull = new PullSubject(m_ansId, m_winCourse.Course.ClassBagid);
            pull.SendAsync((int status, int code, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (status != 0 || code != 0)
                    {
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("收取失败，请检查网络后重试");
                        return;
                    }
                    // State changes only after the server confirms the pull. On failure everything
                    // keeps running.
                    bPull = true;
                    rbManager.StopAnswer(m_ansId);
                    // After the pens stop, one last drain records points still queued. Only then
                    // are the timers stopped and the remaining students submitted, so late strokes
                    // reach their answers.
                    OnPointTimer(null, null);
                    pointTimer.Stop();
                    clockTimer.Stop();
                    foreach (string uid in new List<string>(models.Keys))
                    {
                        if (submitted.Contains(uid)) continue;
                        // Students who wrote anything are submitted with their strokes. Those with
                        // no points are marked NoAnswer without any request.
                        if (stuPoints[uid].Count > 0)
                            Submit(uid);
                        else
                            models[uid].Statu_type = PENSTATU_TYPE.NoAnswer;
                    }
                    runningStatus.Text = maxControl.runningStatus.Text = "已收取";
                    maxControl.finishTxt.Text = "已结束";
                    btnPull.Content = "重新答题";
                    maxControl.IsPublish = SubjectStatus.PULL;
                    RandomAnswerViewModel vm = m_winCourse.tips.DataContext as RandomAnswerViewModel;
                    if (vm != null)
                        vm.StatusType = TEMP_STATUS_TYPE.HasPull;
                });
            });
        }

        /// <summary>
        /// 结束本题，发布一道新的手写题
        /// </summary>
        public void OnRestart()
        {
            End();
            // A fresh publish starts, and PenWritingTempSubject creates a new window rather than
            // reusing this one.
            m_winCourse.penWritingControl = new PenWritingTempSubject(m_winCourse, PRACTICE_TYPE.HANDWRITE);
        }

        /// <summary>
        /// 结束本题，关闭两个窗口
        /// </summary>
        public void OnClose()
        {
            End();
            // The course window's reference is dropped only if it still belongs to this window, so
            // a newer question's publisher is kept.
            if (m_winCourse.penWritingControl != null && m_winCourse.penWritingControl.win == this)
                m_winCourse.penWritingControl = null;
        }

        /// <summary>
        /// 全屏窗口缩小为本窗口
        /// </summary>
        public void OnMin()
        {
            maxControl.Hide();
            Show();
            Tool.SetTimeTopmost(this);
        }

        private void End()
        {
            pointTimer.Stop();
            clockTimer.Stop();
            // Removes every messenger registration made for this object, so stop messages are no
            // longer handled.
            Messenger.Default.Unregister(this);
            // Empty when Start never ran, in which case there is no subject to end and no point
            // queue to clear.
            if (m_ansId != "")
            {
                rbManager.EndSubject(m_ansId);
                PackPointTool.Clear(m_ansId);
            }
            RandomAnswerViewModel vm = m_winCourse.tips.DataContext as RandomAnswerViewModel;
            if (vm != null)
                vm.StatusType = TEMP_STATUS_TYPE.NoPush;
            // Null when the question was never published.
            if (maxControl != null)
                maxControl.Close();
            Close();
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // Before Start there is no full-screen window to switch to.
            if (maxControl == null) return;
            Hide();
            maxControl.Show();
        }

        private void btnPull_Click(object sender, RoutedEventArgs e)
        {
            if (bPull)
                OnRestart();
            else
                OnPull();
        }

        /// <summary>
        /// 隐藏作答窗口，上课窗口的提示条可再打开它
        /// </summary>
        private void btnMin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Hide();
            m_winCourse.tips.Visibility = Visibility.Visible;
        }

        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnClose();
        }
    }
}
