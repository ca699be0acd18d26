/*
 * Shows a popup roster of the current class's students, split into an online tab and an offline
 * tab, with each tab grouped under letter headings A–Z and "#". One shared instance is built by
 * CreateInstance and hosted inside a NameListBackground window owned by the course window; later
 * calls re-run Init and make that window visible again. Init and a 3-second timer rebuild the
 * online and offline lists from the course window's padStuTotalInfo, and redraw the selected tab
 * when the online count changes. Each online row has a reward button that, after mouse and touch
 * debouncing, opens a FlagTipsControl placed next to it. Clicking the backdrop hides the host
 * window and stops the timer.
 */
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FendaRio.views.Reward;
using System.Timers;
namespace FendaRio.views
{
    /// <summary>
    /// PadStuList.xaml 的交互逻辑
    /// </summary>
    public partial class PadStuList : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Shared instance handed out by CreateInstance; while it is non-null, later calls reuse
        /// this control and its host window instead of building new ones.
        /// </summary>
        private static PadStuList _stulist = null;
        private static readonly object Singleton_Lock = new object();
        /// <summary>
        /// Double-checked lock: the first call constructs the control, which creates and shows the
        /// host window. Later calls re-run Init on the existing control, and in the outer branch
        /// they also make the hidden host visible again.
        /// </summary>
        public static PadStuList CreateInstance(WindowCourse win, PositionInfo info)
        {
            if (_stulist == null)
            {
                lock (Singleton_Lock)
                {
                    if (_stulist == null)
                    {
                        _stulist = new PadStuList(win, info);
                    }
                    else
                    {
                        _stulist.Init(win, info);
                        
                    }
                }
            }
            else
            {
                _stulist.Init(win, info);
                _stulist.parent.Visibility = System.Windows.Visibility.Visible;
            }
            return _stulist;
        }

        /// <summary>
        /// Clearing the reference makes the next CreateInstance construct a new control and a new
        /// host window.
        /// </summary>
        public static void SetNull()
        {
            _stulist = null;
        }

        public string classbagid = "";
        string classid = "";
        private List<studentInfo> allstuList = new List<studentInfo>();
        private List<studentInfo> onlineList = new List<studentInfo>();
        private List<studentInfo> offlineList = new List<studentInfo>();
        /// <summary>
        /// A System.Timers timer raises Elapsed on a worker thread, which is why its handler
        /// marshals onto the UI dispatcher before touching lists or controls.
        /// </summary>
        public Timer timerUpdateStatusList = new Timer();
        private NameListBackground parent = null;
        private WindowCourse win = null;
        /// <summary>
        /// True while the online tab is selected; the timer handler reads it to decide which tab to
        /// redraw.
        /// </summary>
        private bool onlineBtnMouseDown = true;
        /// <summary>
        /// Touch flags are set on TouchDown and consumed on TouchLeave; while one is set, the
        /// matching mouse handler ignores the promoted mouse event so a tap switches the tab only
        /// once.
        /// </summary>
        private bool bOfflineTouchDown = false;
        private bool bOnlineTouchDown = false;
        /// <summary>
        /// Time of the last accepted reward, used by DoReward's 800 ms debounce.
        /// </summary>
        private ulong nLastTime = Tool.GetMilliSecondTimeStamp();
        /// <summary>
        /// bRewardTouchLeave is true only while Reward_TouchLeave runs, so a Click raised during
        /// that call is skipped by Reward_MouseLeftButtonDown.
        /// </summary>
        private bool bRewardTouchDown = false;
        private bool bRewardTouchLeave = false;
        public PadStuList(WindowCourse p, PositionInfo info)
        {
            InitializeComponent();
            
            // Init also calls Start, so the timer is running with the 3000 ms interval once the
            // constructor finishes.
            this.timerUpdateStatusList.Enabled = true;
            this.timerUpdateStatusList.Interval = 3000;
            this.timerUpdateStatusList.Elapsed += new ElapsedEventHandler(timersTimer_updateStatus);
            
            Init(p, info);
            this.parent = new NameListBackground();
            this.parent.can.Children.Add(this);
            if (info != null)
            {
                // Centres the control above the given position and column. For example, if Width
                // were 400, with point.X 500 and colWid 60 the left edge is 500 - 200 + 30 + 13 =
                // 343. The bottom is fixed at 63.
                Canvas.SetLeft(this, info.point.X - Width / 2.0 + info.colWid / 2.0 + 13);
                Canvas.SetBottom(this, 63);
            }
            
            // Backdrop click. App.nLastFlagCloseTime is static, so a click within 150 ms of the
            // last recorded close is ignored; otherwise the timestamp is refreshed. The host is
            // hidden rather than closed so the shared instance can be shown again, and the timer
            // is stopped while it is hidden.
            this.parent.back.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                ulong elapsed = Tool.GetMilliSecondTimeStamp() - App.nLastFlagCloseTime;
                if (elapsed > 150) //防止误点舞台对象
                {
                    App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                    parent.Visibility = System.Windows.Visibility.Collapsed;
                    timerUpdateStatusList.Stop();
                    parent.ReSetTimeOwner();
                    e.Handled = true;
                }
                              
            };
            // Touch counterpart of the backdrop click handler, with the same 150 ms guard and the
            // same hide steps.
            this.parent.back.TouchDown += delegate (object sender, TouchEventArgs e)
            {
                ulong elapsed = Tool.GetMilliSecondTimeStamp() - App.nLastFlagCloseTime;
                if (elapsed > 150) //防止误点舞台对象
                {
                    App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                    parent.Visibility = System.Windows.Visibility.Collapsed;
                    timerUpdateStatusList.Stop();
                    parent.ReSetTimeOwner();
                    e.Handled = true;
                }
                
            };
            // The owner is set before Show so the host window stays tied to the course window.
            this.parent.Owner = p;
            this.parent.Show();
            this.parent.SetTimeTopmost();
        }

        /// <summary>
        /// Clears both lists and both panels, reloads them from the course window, and selects the
        /// online tab. Every reopen therefore starts on the online tab, and the update timer is
        /// restarted.
        /// </summary>
        private void Init(WindowCourse p,PositionInfo info)
        {
            this.classid = App.Course.ClassID;
            this.classbagid = App.Course.ClassBagid;
            this.win = p;
            this.onlineList.Clear();
            this.offlineList.Clear();
            this.onlineStudentView.Children.Clear();
            this.offlineStudentView.Children.Clear();
            SetStuNum();
            ShowList(this.onlineStudentView);
            OnlineStyle();
            this.timerUpdateStatusList.Start();
        }
        /// <summary>
        /// Runs every 3 s on the UI thread. It refills both lists and redraws only when the online
        /// count differs from before. For example, 5 online before and 5 after leaves the panels as
        /// they were, even if different students are now online.
        /// </summary>
        private void timersTimer_updateStatus(object sender, ElapsedEventArgs e)
        {
            base.Dispatcher.InvokeAsync((new System.Action(() =>
            {
                int onlineOld = this.onlineList.Count;
                this.onlineList.Clear();
                this.offlineList.Clear();
                SetStuNum();
                if ( onlineOld != onlineList.Count)
                {
                    this.onlineNum.Text = this.onlineList.Count.ToString();
                    if (this.onlineBtnMouseDown)
                    {
                        this.onlineStudent.Visibility = Visibility.Visible;
                        this.noStudent.Visibility = System.Windows.Visibility.Hidden;
                        ShowList(this.onlineStudentView);
                    }

                    this.offlineNum.Text = this.offlineList.Count.ToString();
                    if (!this.onlineBtnMouseDown)
                    {
                        this.offlineStudent.Visibility = Visibility.Visible;
                        this.noStudent.Visibility = System.Windows.Visibility.Hidden;
                        ShowList(this.offlineStudentView);
                    }
                }
            })));
        }

        /// <summary>
        /// Appends to onlineList and offlineList without clearing them, so callers clear both
        /// first, as Init and the timer handler do. An online value of 1 counts as online; any
        /// other value counts as offline. If data is null, the lists stay empty and the counters
        /// keep their old text.
        /// </summary>
        private void SetStuNum()
        {
            if (win.padStuTotalInfo.data == null) return;
            this.allstuList = win.padStuTotalInfo.data.studentList;
            if (this.allstuList != null)
            {
                int c = allstuList.Count;
                for (int i = 0; i < c; i++)
                {
                    studentInfo s = allstuList[i];
                    if (s.online == 1)
                        this.onlineList.Add(s);
                    else
                        this.offlineList.Add(s);
                }
                this.onlineNum.Text = this.onlineList.Count.ToString();
                this.offlineNum.Text = this.offlineList.Count.ToString();
            }
        }

        /// <summary>
        /// Each letter group is a StackPanel whose first child is its heading TextBlock. Student
        /// items are appended after the heading, so a group with exactly one child has no students.
        /// </summary>
        private void AddIndex(StackPanel s, string index)
        {
            StackPanel stack = new StackPanel();
            stack.Width = 480;
            TextBlock t = new TextBlock()
            {
                Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(241, 241, 241)),
                FontFamily = new System.Windows.Media.FontFamily("微软雅黑"),
                FontSize = 12,
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153)),
                Padding = new Thickness(30,0,0,0),
                Text = index,
                Height = 16,
                Width = 480
            };
            stack.Children.Add(t);
            s.Children.Add(stack);
        }

        /// <summary>
        /// Builds 27 groups in a fixed order: A–Z at positions 0–25 and "#" at 26. ShowList indexes
        /// parent.Children by that position.
        /// </summary>
        private void StudentNameIndex(StackPanel s)
        {
            for (var c = 'A'; c <= 'Z'; c++)
            {
                AddIndex(s, c.ToString());
            }
            AddIndex(s, "#");
        }

        /// <summary>
        /// Removes groups holding only their heading. leg shrinks and i steps back because each
        /// removal shifts the later groups down. For example, if only A and C have students, 25
        /// groups are removed and 2 remain.
        /// </summary>
        private void DelIndex(StackPanel parent)
        {
            int leg = 27;
            for (int i = 0; i < leg; i++)
            {
                StackPanel s = parent.Children[i] as StackPanel;
                if (s.Children.Count == 1)
                {
                    parent.Children.RemoveAt(i);
                    leg--;
                    i--;
                }

            }
        }

        /// <summary>
        /// True when another student with a different uid has exactly the same username. The result
        /// is passed as the last StudentInfoItem argument. Each call scans the whole list, so a
        /// redraw costs n² comparisons.
        /// </summary>
        private Boolean IsOverNmae(studentInfo name)
        {
            bool ok = false;
            if (this.allstuList == null)
                return ok;
            int count = allstuList.Count;
            for (int i = 0; i < count; i++)
            {
                studentInfo d = allstuList[i];
                if ((name.uid != d.uid) && (name.username == d.username))
                {
                    ok = true;
                    break;
                }
            }
            return ok;
        }

        /// <summary>
        /// Chooses the online or offline list by the panel's Name. It rebuilds the 27 groups, drops
        /// each student into a group, and then removes the empty groups.
        /// </summary>
        private void ShowList(StackPanel parent)
        {
            parent.Children.Clear();
            StudentNameIndex(parent);
            if (parent.Name == "onlineStudentView")
            {
                // With no online students, the tab content is hidden and the no-student view is
                // shown. The early return skips DelIndex, so the empty headings stay in the hidden
                // panel.
                if (this.onlineList.Count == 0)
                {
                    this.onlineStudent.Visibility = Visibility.Hidden;
                    this.noStudent.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
                foreach (studentInfo s in this.onlineList)
                {
                    // The group comes from the first character of s.index minus 65 ('A'), so 'A'
                    // maps to 0 and 'C' maps to 2.
                    var index = s.index[0] - 65;
                    // A username whose first character is neither a CJK ideograph in U+4E00–U+9FA5
                    // nor a Latin letter is sent to the "#" group at position 26.
                    if (!Regex.IsMatch(s.username[0].ToString(), @"[\u4e00-\u9fa5]|[a-zA-Z]"))
                        index = 26;
                    StackPanel letterGroup = parent.Children[index] as StackPanel;
                    string fileUri = Tool.GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount + "\\"
                         + classid + "\\stuAvator\\" + s.avator.Substring(s.avator.LastIndexOf('/') + 1);
                    // Replaces every "jpg" in the whole path, so "…\a.jpg" becomes "…\a.png".
                    fileUri = fileUri.Replace("jpg", "png");
                    // The view model is shared per uid through StuInfoViewModelMana. Identity
                    // fields and the avatar are refreshed on every redraw, but award values are
                    // copied from the server data only when empty, so values the view model
                    // already holds are kept.
                    StudentInfoViewModel infoVm = StuInfoViewModelMana.GetStuVm(s.uid.ToString());
                    if (infoVm != null)
                    {
                        infoVm.Userid = s.userid;
                        infoVm.Uid = s.uid.ToString();
                        infoVm.Username = s.username;
                        infoVm.Avator = fileUri;
                        if (string.IsNullOrEmpty(infoVm.Awarded))
                        {
                            infoVm.Awarded = s.awarded.ToString();
                        }
                        if (string.IsNullOrEmpty(infoVm.MaxAward))
                        {
                            infoVm.MaxAward = s.maxAward.ToString();
                        }
                    }

                    // Online items get true as the second argument and a visible reward button.
                    // Handlers are attached to each newly built item on every redraw.
                    StudentInfoItem cp = new StudentInfoItem(infoVm, true, false, IsOverNmae(s));
                    cp.padReward.Click += Reward_MouseLeftButtonDown;
                    cp.padReward.TouchDown += Reward_TouchDown;
                    cp.padReward.TouchLeave += Reward_TouchLeave;
                    cp.padReward.Visibility = System.Windows.Visibility.Visible;
                    letterGroup.Children.Add(cp);
                }
            }
            else if (parent.Name == "offlineStudentView")
            {
                if (this.offlineList.Count == 0 )
                {
                    this.offlineStudent.Visibility = Visibility.Hidden;
                    this.noStudent.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
                foreach (studentInfo s in this.offlineList)
                {
                    var index = s.index[0] - 65;
                    if (!Regex.IsMatch(s.username[0].ToString(), @"[\u4e00-\u9fa5]|[a-zA-Z]"))
                        index = 26;
                    StackPanel letterGroup = parent.Children[index] as StackPanel;
                    string fileUri = Tool.GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount + "\\"
                        + classid + "\\stuAvator\\" + s.avator.Substring(s.avator.LastIndexOf('/') + 1);
                    fileUri = fileUri.Replace("jpg", "png");
                    StudentInfoViewModel infoVm = StuInfoViewModelMana.GetStuVm(s.uid.ToString());
                    if (infoVm != null)
                    {
                        infoVm.Userid = s.userid;
                        infoVm.Uid = s.uid.ToString();
                        infoVm.Username = s.username;
                        infoVm.Avator = fileUri;
                        if (string.IsNullOrEmpty(infoVm.Awarded))
                        {
                            infoVm.Awarded = s.awarded.ToString();
                        }
                        if (string.IsNullOrEmpty(infoVm.MaxAward))
                        {
                            infoVm.MaxAward = s.maxAward.ToString();
                        }
                    }
                    // Offline items get false as the second argument and have no reward handlers
                    // attached.
                    StudentInfoItem cp = new StudentInfoItem(infoVm, false, false, IsOverNmae(s));
                    letterGroup.Children.Add(cp);
                }
            }
            DelIndex(parent);
        }

        /// <summary>
        /// Highlights the online tab in green with white text, greys the offline tab, shows and
        /// rebuilds the online panel, and records the selection for the timer.
        /// </summary>
        private void OnlineStyle()
        {
            this.online.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            this.onlineBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 193, 138));
            this.offline.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
            this.offlineBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(231, 231, 231));
            this.onlineStudent.Visibility = Visibility.Visible;
            this.offlineStudent.Visibility = Visibility.Hidden;
            this.noStudent.Visibility = System.Windows.Visibility.Hidden;
            ShowList(this.onlineStudentView);
            this.onlineBtnMouseDown = true;
        }
        /// <summary>
        /// A mouse event promoted from touch arrives while bOnlineTouchDown is set and is ignored
        /// here, because online_TouchLeave performs the switch.
        /// </summary>
        private void online_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bOnlineTouchDown)
                return;
            e.Handled = true;
            OnlineStyle();
        }

        /// <summary>
        /// Mirror of OnlineStyle for the offline tab. It clears onlineBtnMouseDown, so the timer
        /// redraws the offline panel.
        /// </summary>
        private void OfflineStyle()
        {
            this.offline.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            this.offlineBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 193, 138));
            this.online.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
            this.onlineBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(231, 231, 231));
            this.onlineStudent.Visibility = Visibility.Hidden;
            this.offlineStudent.Visibility = Visibility.Visible;
            this.noStudent.Visibility = System.Windows.Visibility.Hidden;
            ShowList(this.offlineStudentView);
            this.onlineBtnMouseDown = false;
        }
        private void offline_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bOfflineTouchDown)
                return;
            e.Handled = true;
            OfflineStyle();
        }

        /// <summary>
        /// Counts as at the bottom only when the offset is non-zero and offset plus viewport height
        /// equals the extent exactly; for example, 300 + 400 = 700. An offset of 0 counts as not at
        /// the bottom. A Disabled or Hidden vertical scrollbar makes the result true regardless.
        /// </summary>
        public bool IsVerticalScrollBarAtButtom(ScrollViewer s)
        {
            bool atButtom = false;
            double offY = s.VerticalOffset;
            double heightVisual = s.ViewportHeight;
            double heightExtent = s.ExtentHeight;
            if (offY != 0)
            {
                if (offY + heightVisual == heightExtent)
                {
                    atButtom = true;
                }
                else
                {
                    atButtom = false;
                }
            }
            else
            {
                atButtom = false;
            }
            if (s.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled
                || s.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                atButtom = true;
            }
            return atButtom;
        }

        /// <summary>
        /// At the bottom, shows the "no more" label of whichever tab is visible. This handler never
        /// hides the label again.
        /// </summary>
        private void _ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer s = sender as ScrollViewer;
            if (IsVerticalScrollBarAtButtom(s))
            {
                if (this.onlineStudent.Visibility == Visibility.Visible)
                    this.onNoMore.Visibility = Visibility.Visible;
                if (this.offlineStudent.Visibility == Visibility.Visible)
                    this.offNoMore.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Marks the mouse press handled so it stops routing further.
        /// </summary>
        private void s_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void g_touchdown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Marking boundary feedback handled stops WPF from shifting the window when a touch pan
        /// reaches the end of the scroll range.
        /// </summary>
        private void Views_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void offline_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bOfflineTouchDown = true;
        }

        /// <summary>
        /// The tab switch happens on TouchLeave, which also fires when the finger lifts, and only
        /// if a TouchDown on the same tab was seen first.
        /// </summary>
        private void offline_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            if (bOfflineTouchDown)
            {
                OfflineStyle();
            }
            bOfflineTouchDown = false;
        }

        private void online_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bOnlineTouchDown = true;
        }

        private void online_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            if (bOnlineTouchDown)
            {
                OnlineStyle();
            }
            bOnlineTouchDown = false;
        }

        /// <summary>
        /// Skipped while Reward_TouchLeave is running, because the touch path has already called
        /// DoReward. The 800 ms debounce in DoReward also drops near-duplicate triggers.
        /// </summary>
        private void Reward_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (!bRewardTouchLeave) //触摸会进入Touch Leave
            {
                DoReward(sender, e);
            }
            e.Handled = true;
        }
        /// <summary>
        /// 个人奖励
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoReward(object sender, RoutedEventArgs e)
        {
            // Debounce: a trigger within 800 ms of the last accepted one is only logged. For
            // example, two taps 300 ms apart open one popup.
            ulong elapsed = Tool.GetMilliSecondTimeStamp() - this.nLastTime;
            if (elapsed > 800)
            {
                nLastTime = Tool.GetMilliSecondTimeStamp();
                Button b = sender as Button;
                if (b == null) return;
                b.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(98, 169, 254));
                b.Foreground = new SolidColorBrush(Colors.White);


                // The popup position is the sum of this control's offset inside the host and the
                // button's offset from CatchPoint, shifted by -235 and +30. For example, offsets
                // (100,50) and (300,200) give px = 165 and py = 280.
                Point py = this.TranslatePoint(new Point(), parent);
                StudentInfoItem cp = Tool.FindParent<StudentInfoItem>(b);
                Point p = b.TranslatePoint(new Point(), CatchPoint);
                // The student comes from the enclosing StudentInfoItem's DataContext, which is the
                // shared view model for that uid.
                StudentInfoViewModel vm = cp.DataContext as StudentInfoViewModel;
                var pa = new FlagInputParam()
                {
                    vm = vm,
                    px = py.X + p.X - 235,
                    py = py.Y + p.Y + 30,
                    typeId = "1",
                    typeName = "个人奖励",
                    imgDirection = ImgDirection.RIGHT,
                    nOperate = RewardType.Personal
                };
                // Owning the popup by the host window keeps it above the roster.
                FlagTipsControl tips = new FlagTipsControl(pa, b);
                tips.parent.Owner = this.parent;
            }
            else
            {
                logHelper.Info(this.GetType(), "DoReward:" + elapsed, null);
            }

        }

        /// <summary>
        /// Records the touch so the following TouchLeave can open the reward popup.
        /// </summary>
        private void Reward_TouchDown(object sender, RoutedEventArgs e)
        {
            this.bRewardTouchDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the popup on TouchLeave when a TouchDown was seen first. bRewardTouchLeave
        /// brackets the call so a Click raised meanwhile is ignored.
        /// </summary>
        private void Reward_TouchLeave(object sender, RoutedEventArgs e)
        {
            this.bRewardTouchLeave = true;
            if (this.bRewardTouchDown)
            {
                this.bRewardTouchDown = false;
                DoReward(sender, e);
            }
            this.bRewardTouchLeave = false;
            e.Handled = true;
        }
    }
}
