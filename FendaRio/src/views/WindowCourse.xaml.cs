/*
 * Runs a class session. It builds the resource list from the begin-class response, opens resource
 * panels on the whiteboard by click or by drag, and hosts the bottom classroom tools. The student
 * roster is polled every three seconds on a timer thread; for PackType "1" courses the first
 * successful poll opens the mapping guide once. Messenger channels bring publish/pull results and
 * requests from panels and full-screen windows, and each handler is dispatched to the UI thread.
 * Ending a class goes through UserControlCollectExam, which is given AutoEndItem and AutoEndClass
 * as callbacks. However the window closes, Window_Closed shows the main window again.
 */
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.Controls.ShakeWindow;
using FendaRio.Controls.TempItems;
using FendaRio.Models;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.views.EndClass;
using FendaRio.views.TimerControl;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FendaRio.views
{
    /// <summary>
    /// 上课窗口：左侧资源列表，白板上的资源面板，底部课堂工具
    /// </summary>
    public partial class WindowCourse : Window
    {
        /// <summary>
        /// Read once when the window is created, so App.Course must be filled before construction,
        /// as the begin-class flow in MainViews does.
        /// </summary>
        public CourseViewModel Course = App.Course;

        public Loadview loading = new Loadview();

        /// <summary>
        /// 班级学生和在线情况，每3秒刷新
        /// </summary>
        public studentTotalInfo padStuTotalInfo = new studentTotalInfo();

        /// <summary>
        /// 已发布的纸笔随机选择题
        /// </summary>
        public PenRandomChoiceHadPublish penChoice = null;

        /// <summary>
        /// 进行中的纸笔随机选择题，没有时为null
        /// </summary>
        public ClassPackageModel remenberRandomModel = null;

        public PenWritingTempSubject penWritingControl = null;

        public delegate void CancelNotify();
        /// <summary>
        /// 点击白板空白处时通知各面板取消选择状态
        /// </summary>
        public event CancelNotify cancelNotify;

        private RetBeginClass begin;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why RefreshStudents
        /// only touches UI through the Dispatcher.
        /// </summary>
        private Timer stuTimer = new Timer(3000);
        /// <summary>
        /// 纸笔课程的手写板匹配，第一次取到学生名单时打开
        /// </summary>
        private ConnectGuideView connectGuide = null;

        public WindowCourse(RetBeginClass begin)
        {
            InitializeComponent();
            this.begin = begin;
            // 面板打开时显示本课的网络管控状态："0"开启，"1"关闭
            SimpleIoc.Default.GetInstance<NetControlViewModel>().IsOn = begin.data.netControl == "0" ? true : begin.data.netControl == "1" ? false : (bool?)null;
            tips.DataContext = new RandomAnswerViewModel();
            tips.evClickThis += Tips_evClickThis;
            courseTitle.Text = begin.data.title;
            WindowManager.RegisterWindow(WindowManager.PageType.kCourseWindow, this);

            ObservableCollection<ListDefaultItem> items = new ObservableCollection<ListDefaultItem>();
            foreach (RetBeginClass.DataLevel.ListLevel res in begin.data.list)
            {
                ListDefaultItem item = new ListDefaultItem();
                // Each list item gets its own model carrying the class bag ID and pack type, which
                // the panels later need for requests.
                item.DataContext = new ClassPackageModel
                {
                    ID = res.id,
                    Key = res.key,
                    Type = res.type,
                    Name = res.name,
                    Url = res.url,
                    Status = res.status,
                    Thumbnail = res.img,
                    ClassbagID = begin.data.classBag,
                    PackType = Course.PackType
                };
                item.Init();
                // Every resource starts downloading as soon as the list is built, not when it is
                // opened.
                item.DownLoadResource();
                items.Add(item);
            }
            listviewPackage.ItemsSource = items;

            Messenger.Default.Register<CmdMessagePack>(this, "CmdFromContainer", pack => Dispatcher.InvokeAsync(() => OnCmdFromContainer(pack)));
            Messenger.Default.Register<CmdMessagePack>(this, "CmdContainerToMaxWindow", pack =>
            {
                // This channel also carries messages for other targets, so the type and message
                // text are checked before dispatching.
                if (pack.ToClass == typeof(WindowCourse) && "CheckBeginingClass" == pack.msg as string)
                    Dispatcher.InvokeAsync(CheckBeginingClass);
            });
            Messenger.Default.Register<CmdMessagePack>(this, "HIDEDRAWGROUP", pack => Dispatcher.InvokeAsync(() => ShowDrawGroup("visible" == pack.msg as string)));
            // 老师不匹配手写板，选择退出课程
            Messenger.Default.Register<string>(this, "FORM_STOPMAPPING", msg => Dispatcher.InvokeAsync(() => AutoEndClass()));
            // 第一次匹配完成（保存的匹配静默恢复时不提示）
            Messenger.Default.Register<CmdMessagePack>(this, "UPDATE_MAPPINGDATA", pack => Dispatcher.InvokeAsync(() =>
            {
                if (!connectGuide.isFirstMapping)
                    return;
                CommonToast toast = new CommonToast();
                toast.Owner = this;
                toast.ShowToastSuccess("手写板匹配完成");
            }));

            // The first refresh runs at once; after that the timer repeats every 3000 ms.
            stuTimer.Elapsed += (sender, e) => RefreshStudents();
            RefreshStudents();
            stuTimer.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A class with no resources shows a notice window over the course window.
            if (begin.data.list.Count == 0)
                new PadClassingAndClassNotSource { Owner = this }.Show();
        }

        /// <summary>
        /// 不论怎样关闭，都从窗口管理里去掉，回到主窗口
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer stops first so no roster callback can try to open the guide after close.
            stuTimer.Stop();
            Messenger.Default.Unregister(this);
            WindowManager.UnRegisterWindow(WindowManager.PageType.kCourseWindow, false);
            Window main = WindowManager.GetWindow(WindowManager.PageType.kMainWindow);
            if (main != null)
                main.Show();
        }

        /// <summary>
        /// 刷新班级学生和在线情况
        /// </summary>
        private void RefreshStudents()
        {
            new ProtocolGetStudentsList(Course.ClassBagid).SendAsync((int s, int i, object ret) =>
            {
                // The callback may run off the UI thread; the assignment happens here, and only
                // the guide opening is dispatched.
                studentTotalInfo info = ret as studentTotalInfo;
                if (s == 0 && i == 0 && info != null)
                {
                    padStuTotalInfo = info;
                    // This runs on every successful poll, but OpenConnectGuide returns at once
                    // after the first time.
                    if (Course.PackType == "1")
                        Dispatcher.InvokeAsync(OpenConnectGuide);
                }
            });
        }

        /// <summary>
        /// 纸笔课程：第一次上课时打开匹配向导，否则按保存的匹配关系静默恢复
        /// </summary>
        private void OpenConnectGuide()
        {
            if (connectGuide != null)
                return;
            // 上一节纸笔课的匹配不带到这个班
            RbControlManager.CreateInstance().ResetMapping();
            connectGuide = new ConnectGuideView();
            connectGuide.classId = Course.ClassID;
            // 匹配时会从名单里移走学生，所以用副本
            connectGuide.studentList = new List<studentInfo>(padStuTotalInfo.data.studentList);
            // The count is taken from the copy before mapping removes any students, so it stays
            // the full class size.
            connectGuide.totalCount = connectGuide.studentList.Count;
            connectGuide.StartSQL();
            connectGuide.Mapping();
            // isFirstMapping is read after Mapping; the guide window is shown only in that case,
            // otherwise the saved mapping is applied with no UI.
            if (connectGuide.isFirstMapping)
            {
                connectGuide.Owner = this;
                connectGuide.Show();
            }
        }

        #region 资源面板
        private void listviewPackage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click may land on a child element, so the enclosing ListDefaultItem is found
            // first, falling back to the source itself.
            ListDefaultItem item = Tool.FindParent<ListDefaultItem>((DependencyObject)e.OriginalSource) ?? e.OriginalSource as ListDefaultItem;
            if (item == null || !item.CanDrag)
                return;
            // 拖到白板上时在放下的位置打开，只点一下时在白板中间打开
            if (DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Copy) == DragDropEffects.None)
                OpenResource((ClassPackageModel)item.DataContext, (whiteBoardCanvas.ActualHeight - 534) / 2, (whiteBoardCanvas.ActualWidth + sp.ActualWidth - 730) / 2);
            e.Handled = true;
        }

        private void whiteBoardCanvas_Drop(object sender, DragEventArgs e)
        {
            ClassPackageModel model = e.Data.GetData(typeof(ClassPackageModel)) as ClassPackageModel;
            if (model == null)
                return;
            Point p = e.GetPosition(whiteBoardCanvas);
            // The left edge is never less than sp's width, whatever X the drop had.
            OpenResource(model, p.Y, Math.Max(p.X, sp.ActualWidth));
            // Reporting Copy makes DoDragDrop return a non-None result, so the mouse-down handler
            // does not open the resource a second time at the center.
            e.Effects = DragDropEffects.Copy;
        }

        /// <summary>
        /// 一个资源只开一个面板，已开的放到最上层
        /// </summary>
        private void OpenResource(ClassPackageModel model, double top, double left)
        {
            // Panels are matched by resource ID, so opening a resource again brings the existing
            // panel forward instead of creating a second one.
            ControlContainer open = whiteBoardCanvas.Children.OfType<ControlContainer>().FirstOrDefault(c => c.m_dataContext.ID == model.ID);
            if (open != null)
            {
                open.OnSelectedThisWindow();
                return;
            }
            ControlContainer container = new ControlContainer(this);
            // Negative positions, for example from a canvas shorter than 534, are clamped to 0.
            container.SetSubWindowStyle(Math.Max(0, top), Math.Max(0, left), model);
            container.OnSelectedThisWindow();
        }

        /// <summary>
        /// 关闭一个面板后，最上层的面板显示工具栏
        /// </summary>
        public void SelectTopControl()
        {
            // The panel with the highest ZIndex is treated as the topmost one.
            ControlContainer top = whiteBoardCanvas.Children.OfType<ControlContainer>().OrderBy(Panel.GetZIndex).LastOrDefault();
            if (top != null)
                top.OnSelectedThisWindow();
        }

        private void whiteBoardCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click on the bare canvas clears selection; clicks that land on a panel have
            // another OriginalSource.
            if (e.OriginalSource == whiteBoardCanvas && cancelNotify != null)
                cancelNotify();
        }

        public void setWinParent(Window w)
        {
            w.Owner = this;
        }

        /// <summary>
        /// 第一次发布纸笔题时的提示
        /// </summary>
        public void OnShowHelpWindow()
        {
            WelnetorMessageBox.ShowMessage("学生在手写板上作答，写完后按提交键提交；收取后可查看每个学生的笔迹。", "知道了", null, 0, "纸笔作答");
        }

        /// <summary>
        /// 发布、收取的结果
        /// </summary>
        private void OnCmdFromContainer(CmdMessagePack pack)
        {
            CommonToast toast = new CommonToast();
            toast.Owner = this;
            switch (pack.msg as string)
            {
                case "PublishSucceed":
                    // A successful publish records the course status ID as the teacher's active
                    // rid; a successful pull resets it to "0".
                    App.publicUserData.TeacherStatus.data.rid = Course.StatusID;
                    toast.ShowToastSuccess("发布成功");
                    break;
                case "PublishFail":
                    toast.ShowToastFail("发布失败，请检查网络");
                    break;
                case "PullSucceed":
                    App.publicUserData.TeacherStatus.data.rid = "0";
                    toast.ShowToastSuccess("收取成功");
                    break;
                case "PullFail":
                    toast.ShowToastFail("收取失败，请检查网络");
                    break;
            }
        }

        /// <summary>
        /// 发布时班级里已有进行中的习题（20010）
        /// </summary>
        private void CheckBeginingClass()
        {
            CommonToast toast = new CommonToast();
            toast.Owner = this;
            toast.ShowToastWarn("已有习题正在作答，请先收取");
        }
        #endregion

        #region 课堂工具
        private void Tool_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement btn = (FrameworkElement)sender;
            switch ((string)btn.Tag)
            {
                case "NAMELIST":
                    // PackType "1" uses the paper-pen roster built from the handwriting-board
                    // mapping; other courses use the pad roster.
                    if (Course.PackType == "1")
                        PaperPenStudentList.CreateInstance(RbControlManager.CreateInstance().dicMappingRef, Position(btn, null), this);
                    else
                        PadStuList.CreateInstance(this, Position(btn, null));
                    break;
                case "RANDOMANSWER":
                    // The arrow image is changed before the popup opens; Position then passes the
                    // same image to the popup.
                    answerArrow.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/箭头上_白.png", UriKind.RelativeOrAbsolute));
                    if (Course.PackType == "1")
                        new PenAnswerControl(this, Position(btn, answerArrow));
                    else
                        new PadAnswerControl(this, Position(btn, answerArrow));
                    break;
                case "TIMER":
                    // 正在计时的计时器只是隐藏了，再点一下显示出来
                    TimeRunning running = Application.Current.Windows.OfType<TimeRunning>().FirstOrDefault(w => w.timeRunning);
                    if (running != null)
                        running.Visibility = Visibility.Visible;
                    else
                        new StartTimer(this).Showbg();
                    break;
                case "NETCHECK":
                    ShowNetControl();
                    break;
                case "PEN":
                    // This toggles the pen. From None or Erase, the canvas becomes hit-testable in
                    // Ink mode; from Ink, both are turned off.
                    inkCanvas.IsHitTestVisible = inkCanvas.EditingMode != InkCanvasEditingMode.Ink;
                    inkCanvas.EditingMode = inkCanvas.IsHitTestVisible ? InkCanvasEditingMode.Ink : InkCanvasEditingMode.None;
                    break;
                case "ERASE":
                    // This toggles the eraser the same way; switching straight from Ink to erase
                    // works because Ink differs from EraseByPoint.
                    inkCanvas.IsHitTestVisible = inkCanvas.EditingMode != InkCanvasEditingMode.EraseByPoint;
                    inkCanvas.EditingMode = inkCanvas.IsHitTestVisible ? InkCanvasEditingMode.EraseByPoint : InkCanvasEditingMode.None;
                    break;
                case "USERINFO":
                    new UserInfoView(this).Show();
                    break;
                case "MINI":
                    WindowState = WindowState.Minimized;
                    break;
                case "ENDCLASS":
                    EndClass();
                    break;
            }
        }

        /// <summary>
        /// 弹出面板对准的工具栏按钮
        /// </summary>
        private PositionInfo Position(FrameworkElement btn, Image arrow)
        {
            // The point is in this window's coordinates, so popups can align themselves with the
            // button.
            return new PositionInfo { point = btn.TranslatePoint(new Point(0, 0), this), colWid = btn.ActualWidth, downImg = arrow };
        }

        /// <summary>
        /// 全屏窗口打开时隐藏画笔工具并停止绘制
        /// </summary>
        private void ShowDrawGroup(bool visible)
        {
            drawGroup.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            if (!visible)
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.None;
                inkCanvas.IsHitTestVisible = false;
            }
        }

        private void ShowNetControl()
        {
            NameListBackground bg = new NameListBackground();
            NetControlWin win = new NetControlWin(this);
            win.eventClose = () => bg.Close();
            // Clicking the overlay background shakes the dialog instead of closing it; only the
            // dialog's own close closes the overlay.
            bg.back.MouseLeftButtonDown += (sender, e) => win.winShark();
            bg.can.Children.Add(win);
            bg.Owner = this;
            // Centering waits for Loaded, because the child's size is only known after layout.
            bg.Loaded += (sender, e) => bg.SetChildToCenter(win);
            bg.Show();
            bg.SetTimeTopmost();
        }

        /// <summary>
        /// 网络管控开关，返回服务器现在的状态：0表示已开启，1表示已关闭，其他值表示请求失败
        /// </summary>
        public int SwitchNetControl(TeacherControl ctrl)
        {
            try
            {
                // Send is synchronous, so the calling thread waits for the server;
                // TeacherControl.ON is sent as "0" and anything else as "1".
                RetNetControl ret = new ProtocolNetControl(begin.data.classBag, begin.data.classId, ctrl == TeacherControl.ON ? "0" : "1").Send();
                int state;
                // Example: status 0 with netControl "1" returns 1; a non-zero status or an
                // unparsable value returns -1.
                return ret.status == 0 && int.TryParse(ret.data.netControl, out state) ? state : -1;
            }
            catch (Exception e)
            {
                logHelper.Error(GetType(), "", e);
                return -1;
            }
        }

        /// <summary>
        /// 纸笔随机选择题发布后打开作答窗口；model为null时重新显示进行中的那一个
        /// </summary>
        public void CreatePenChoice(ClassPackageModel model, PenRandomChoice choice)
        {
            if (model == null)
            {
                // A null model only re-shows the existing answer window; nothing new is created.
                if (penChoice != null)
                {
                    penChoice.Show();
                    Tool.SetTimeTopmost(penChoice);
                }
                return;
            }
            if (penChoice != null)
                penChoice.CloseWin();
            penChoice = new PenRandomChoiceHadPublish(this, model, choice);
        }

        /// <summary>
        /// 点击进行中的纸笔练习提示，重新打开练习窗口（平板练习由PractisingSubject处理）
        /// </summary>
        private void Tips_evClickThis()
        {
            if (Course.PackType != "1")
                return;
            RandomAnswerViewModel model = (RandomAnswerViewModel)tips.DataContext;
            // A handwriting practice re-shows its window only when penWritingControl exists; every
            // other case re-shows the choice window.
            if (model.PracticeType == PRACTICE_TYPE.HANDWRITE && penWritingControl != null)
                penWritingControl.win.Show();
            else
                CreatePenChoice(null, null);
        }
        #endregion

        #region 下课
        /// <summary>
        /// 有进行中的习题时先提示收取，再下课
        /// </summary>
        private void EndClass()
        {
            // Picks the first list item still marked as published; null when nothing is in
            // progress.
            ListDefaultItem open = ((ObservableCollection<ListDefaultItem>)listviewPackage.ItemsSource).FirstOrDefault(item => item.IsPublish == true);
            ClassPackageModel model = open == null ? null : (ClassPackageModel)open.DataContext;
            UserControlCollectExam collect = new UserControlCollectExam(ref model, this);
            collect.deleAutoEndClass = AutoEndClass;
            collect.deleAutoEndItem = AutoEndItem;
            // Cancel is handed an empty callback, so cancelling changes nothing here.
            collect.deleCancelBtn = () => { };
            collect.Show();
        }

        /// <summary>
        /// 收取进行中的习题：面板已打开时由面板收取，否则直接收取。返回0表示已开始收取
        /// </summary>
        private int AutoEndItem(ClassPackageModel model)
        {
            // Without an answer ID there is nothing to pull, so this reports ERROR_PULL_FAIL.
            if (model == null || string.IsNullOrEmpty(model.AnsID))
                return ErrorCode.ERROR_PULL_FAIL;
            ControlContainer container = whiteBoardCanvas.Children.OfType<ControlContainer>().FirstOrDefault(c => c.m_dataContext.ID == model.ID);
            // An open panel does the pull itself, so its own status and bar update.
            if (container != null)
                container.RequestPull();
            else
                new PullSubject(model.AnsID, Course.ClassBagid).SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                        Messenger.Default.Send(new CmdMessagePack(GetType(), typeof(ListDefaultItem), model.ID, "hasPull"), "CmdContainerToMaxWindow");
                });
            // Returns 0 straight away, before the asynchronous pull has finished.
            return 0;
        }

        /// <summary>
        /// 下课后回到主窗口。收取时可能在工作线程上调用，界面操作都交给Dispatcher
        /// </summary>
        private bool AutoEndClass()
        {
            // A null result means no end request can be made, and the caller gets false.
            ProtocolEndClass end = EndClassFlyweight.GetFlyweight(Course.ClassBagid, Course.ClassID, Scene.kCourse);
            if (end == null)
                return false;
            end.SendAsync((int s, int i, object ret) =>
            {
                // Status 1 is the failure case.
                if (s == 1)
                    Dispatcher.InvokeAsync(() =>
                    {
                        // 下课的提示层盖住了整个窗口，失败时关掉
                        foreach (NameListBackground bg in OwnedWindows.OfType<NameListBackground>().ToList())
                            bg.Close();
                        CommonToast toast = new CommonToast();
                        toast.Owner = this;
                        toast.ShowToastFail("下课失败，请稍后重试");
                    });
                else if (s == 0 && i == 0)
                    Dispatcher.InvokeAsync(() =>
                    {
                        // ToList takes a snapshot, because closing a window changes OwnedWindows
                        // while it is being iterated.
                        foreach (Window w in OwnedWindows.Cast<Window>().ToList())
                            w.Close();
                        // The active rid is cleared and both roster singletons are reset, so the
                        // next class starts without old state.
                        App.publicUserData.TeacherStatus.data.rid = "0";
                        PadStuList.SetNull();
                        PaperPenStudentList.SetNull();
                        WindowManager.PageToWindow(this, WindowManager.PageType.kMainWindow);
                        // This runs after switching to the main window.
                        WindowManager.UnRegisterWindow(WindowManager.PageType.kCourseWindow);
                    });
            });
            return true;
        }
        #endregion
    }
}
