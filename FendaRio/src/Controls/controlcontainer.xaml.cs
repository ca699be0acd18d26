/*
 * Hosts one course resource (a question, link, slide deck, audio or video) as a draggable window
 * on the parent course window's whiteboard canvas, and drives its publish and collect cycle.
 * SetSubWindowStyle attaches the model, builds the inner view and maps the model's Status string
 * to IsPublish. The IsPublish setter keeps the control bar, the inner PPTControl, the model Status
 * and App's stored course state in step, and announces changes through the MvvmLight Messenger.
 * CallPublish and RequestPull send server requests whose callbacks return to the UI thread through
 * the Dispatcher before touching state, and both end by opening a full-screen window with
 * CallMaxWindow; ReCallMaxWindow takes the moved element back. Messenger registrations made in the
 * constructor stay active until CallClose, which also removes the container from the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Models;
using System.Windows.Interactivity;
using FendaRio.Common;
using FendaRio.views.common;
using FendaRio.Protocol;
using FendaRio.views;
using System.Collections;
using System.Threading;
using System.Windows.Resources;
using System.Threading.Tasks;
using System.Windows.Ink;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Ioc;
using FendaRio.ZhuGe.Module;
using FendaRio.ZhuGe.Common;

namespace FendaRio.Controls
{
    /// <summary>
    /// ControlContainer.xaml 的交互逻辑
    /// </summary>
    public partial class ControlContainer : UserControl, IWindowWithBar
    {
        /// <summary>
        /// Resolved from the MvvmLight SimpleIoc container when the instance is created.
        /// CallPublish and RequestPull report publish and pull events to it, passing the answer id
        /// and the subject type from ZGTool.GetSubjectType.
        /// </summary>
        private ZGExercise evExercise = SimpleIoc.Default.GetInstance<ZGExercise>();
        /// <summary>
        /// Course window that owns the whiteboard canvas this container sits on. It also supplies
        /// Course (PackType, ClassBagid, ExtID), the loading overlay and setWinParent for the
        /// full-screen windows.
        /// </summary>
        public WindowCourse m_parent; //父窗口
        private ClassPackageModel model;
        /// <summary>
        /// The resource model shown here, assigned by SetSubWindowStyle. It stays null from
        /// construction until then, which is why the IsPublish setter checks it before writing
        /// Status.
        /// </summary>
        public ClassPackageModel m_dataContext
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }
        //发布窗口 0 未发布，1发布中 2已下课
        SubjectStatus isPublish;
        /// <summary>
        /// Setting this does more than store a value. Each of the three states pushes the state to
        /// the control bar and to the inner view registered as ppt_exam_view, then writes the
        /// model's Status string and App's course state. The view step is skipped for audio or
        /// video, because the as cast gives null. Assigning the same value again repeats all of
        /// this, Messenger broadcasts included.
        /// </summary>
        public SubjectStatus IsPublish
        {
            get { return isPublish; }
            set
            {
                isPublish = value;
                if (isPublish == SubjectStatus.PUSH)
                {//发布
                    // Publish state: Status becomes "1", and hasPush is sent with the model ID on
                    // CmdContainerToMaxWindow so that an open full-screen window can follow.
                    controlBar.SetPushOrPullStatus(SubjectStatus.PUSH);
                    PPTControl p = viewShow.FindName("ppt_exam_view") as PPTControl;
                    if (p != null)                         p.SetRightTopBarStatus(SubjectStatus.PUSH);
                    if (m_dataContext != null)
                    {
                        m_dataContext.Status = "1";
                        App.UpdateCourseState(m_dataContext.Key, int.Parse(m_dataContext.Status));
                        Console.WriteLine("已发布:" + m_dataContext.Status);
                        CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(ResourcePackgeWindow), m_dataContext.ID, "hasPush");
                        Messenger.Default.Send<CmdMessagePack>(pack, "CmdContainerToMaxWindow");
                    }
                }
                else if(isPublish == SubjectStatus.INIT)
                {
                    // Back to unpublished: Status "0" is stored and no message is sent.
                    controlBar.SetPushOrPullStatus(SubjectStatus.INIT);
                    PPTControl p = viewShow.FindName("ppt_exam_view") as PPTControl;
                    if (p != null)                         p.SetRightTopBarStatus(SubjectStatus.INIT);
                    if (m_dataContext != null)
                    {
                        m_dataContext.Status = "0";
                        App.UpdateCourseState(m_dataContext.Key, int.Parse(m_dataContext.Status));
                    }
                }
                else if (isPublish == SubjectStatus.PULL)
                {
                    //下课
                   //设置关闭按钮为下课
                    controlBar.SetPushOrPullStatus(SubjectStatus.PULL);
                    // In the collected state every model update sits inside the view check. A
                    // container whose inner view is not a PPTControl therefore only updates its
                    // bar.
                    PPTControl p = viewShow.FindName("ppt_exam_view") as PPTControl;
                    if (p != null)
                    {
                        p.SetRightTopBarStatus(SubjectStatus.PULL);

                        if (m_dataContext != null)
                        {
                            // status is App's stored state, read before any write below, and all
                            // later checks use this old value. Example: on a first collection with
                            // stored 1, Status "2" is stored and hasPull is sent; since 1 != 4,
                            // the page fetch is scheduled and Status becomes "4". A later
                            // collection reads 4, keeps Status "4" and schedules nothing.
                            int status = App.GetCourseState(m_dataContext.Key);
                            if (status != 0)
                                m_dataContext.Status = status.ToString();
                            // A stored 0 or 1 means the subject has not been collected yet, so it
                            // is promoted to "2". A stored 2 or higher is kept as it is.
                            if (status < 2)
                            {
                                //首次下课,设置成已下课状态
                                m_dataContext.Status = "2";
                                App.UpdateCourseState(m_dataContext.Key, int.Parse(m_dataContext.Status));
                            }
                            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(ResourcePackgeWindow), m_dataContext.ID, "hasPull");
                            Messenger.Default.Send<CmdMessagePack>(pack, "CmdContainerToMaxWindow");

                            //只有首次下课以及非纸笔考试，才会去拉取首次未提交页面
                            p.CallH5Pull();  

                            // The delayed fetch runs on a worker thread. After 5 seconds it sends
                            // the answer id on SENDTOGETPAGE, and the constructor's handler picks
                            // that up on the UI thread. Status "4" is written right away, so this
                            // path runs once per course key.
                            if (!IsPaperPen() && status != 4)
                            {
                                Action action = () =>
                                {
                                    Thread.Sleep(5000);
                                    CmdMessagePack getPagePack = new CmdMessagePack(this.GetType(), this.GetType(), m_dataContext.AnsID, "");
                                    Messenger.Default.Send<CmdMessagePack>(getPagePack, "SENDTOGETPAGE");
                                };
                                Task task = new Task(action);
                                task.Start();
                                m_dataContext.Status = "4";
                                App.UpdateCourseState(m_dataContext.Key, 4);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checked by CallPrePage and CallNextPage, which step through the paper-pen student list
        /// only while this is null.
        /// </summary>
        private ExamScoreItem g_StudentAns = null;
        /// <summary>
        /// Video rotation in degrees. CallRotate keeps it at 0, 90, 180 or 270.
        /// </summary>
        double ang = 0;
        /// <summary>
        /// Last transform group applied to the small video. CallMaxWindow clones it for the
        /// full-screen view and ReCallMaxWindow applies it again.
        /// </summary>
        TransformGroup currTransGroup = null;
        public ControlContainer(WindowCourse parent)
        {
            // The order here matters. Controls exist only after InitializeComponent, and the bar
            // needs its parent before IsPublish = INIT updates it. m_dataContext is still null, so
            // this first assignment changes only the bar and the view.
            InitializeComponent();
            m_parent = parent;
            controlBar.SetParent(this);
            IsPublish = SubjectStatus.INIT;
            // Makes the whole container draggable, with the course window passed to the behaviour.
            Behavior dragBehavior = new DragBehaviour(parent);
            dragBehavior.Attach(this);

            // A new container is placed above all others on the whiteboard canvas.
            Tool.SetElementToCanvasTop(m_parent.whiteBoardCanvas, this);
            this.controlBar.evClickReduce += new ControlBar.EventClickReduce(controlBar_evClickReduce);
            // Every Messenger handler below moves to the UI thread with Dispatcher.InvokeAsync,
            // because some senders, such as the delayed page fetch in the IsPublish setter, run on
            // worker threads. All registrations are keyed to this instance and are removed
            // together in CallClose. SendFromMaxWindow lets a full-screen window ask this
            // container to close.
            Messenger.Default.Register<CmdMessagePack>(this, "SendFromMaxWindow", pack => 
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    OnSendFromMaxWindow(pack);
                });
            
            });

            // Lets another window trigger the collect request directly. This skips the
            // unsubmitted-count confirmation that CallPublish shows.
            Messenger.Default.Register<CmdMessagePack>(this, "SIMULATE_CLICK_PULL", pack =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    RequestPull();
                });
            });

            Messenger.Default.Register<String>(this, "REMEMBERbAR", message =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    // Only the topmost container saves its bar style into App.rememberBar and
                    // switches to style 100. CallReturn later restores the saved value.
                    if (ContainerIsTop())
                    {
                        App.rememberBar = controlBar.Styletype;
                        controlBar.Styletype = 100;
                    }
                });
            });
            //收到结果
            Messenger.Default.Register<CmdMessagePack>(this, "SENDTOGETPAGE", pack =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    // The message reaches every container, so only the one whose answer id is
                    // non-empty and matches the pack id reacts, and never for paper-pen courses.
                    // The first PPTControl's browser is pointed at the page from
                    // UrlList.GetH5Result, with 100 as the second argument. For scantron items,
                    // true is then sent on TELLH5MAXWINDOW.
                    if (!IsPaperPen() && !string.IsNullOrEmpty(m_dataContext.AnsID) && pack.id == m_dataContext.AnsID)
                    {
                        {
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                List<PPTControl> pptControls = Tool.FindVisualChild<PPTControl>(this.viewShow);
                                if (pptControls != null)
                                {
                                    PPTControl p = pptControls[0];
                                    p.webBrowser.Address = UrlList.GetH5Result(m_dataContext.AnsID, 100);
                                    // This one-second pause runs on the UI thread, before the
                                    // scantron notice goes out.
                                    Thread.Sleep(1000);
                                    if (m_dataContext.Type == "scantron")
                                        Messenger.Default.Send<bool>(true, "TELLH5MAXWINDOW");
                                }
                            });
                        }
                    }
                });
            });
        }
        /// <summary>
        /// Subscribed to the bar's reduce event in the constructor; the handler does nothing.
        /// </summary>
        public void controlBar_evClickReduce()
        {
        }

        private void OnSendFromMaxWindow(CmdMessagePack pack)
        {
            // Close requests go to every container, so the model ID in the pack decides which one
            // closes.
            if (pack.msg as string == "close")
            {
                if (m_dataContext.ID == pack.id)
                    CallClose();
            }
        }

        public void CallClose()
        {
            // Teardown first drops the paper-pen navigation data for the model ID. It then clears
            // drawing masks under the answer id, or under the model key when the subject was never
            // published and has no answer id.
            GlobalPaperPenData.Reset(m_dataContext.ID);
           
            GlobalDetailShadeMask.ClearByKey(DetailShadeMaskType.PENSONDAL_DETAIL, string.IsNullOrEmpty(m_dataContext.AnsID) ? m_dataContext.Key : m_dataContext.AnsID);

            // For paper-pen courses, the student answer panel loses its default selection and
            // RbControlManager ends the subject for this answer id.
            if (IsPaperPen())
            {
                FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                if (stuAnsCtrl != null)
                {
                    stuAnsCtrl.ClearDefSelItem();
                    FendaRio.PaperPen.RbControlManager rbManager = FendaRio.PaperPen.RbControlManager.CreateInstance();
                    if (rbManager != null)
                    {
                        rbManager.EndSubject(m_dataContext.AnsID);
                    }
                }
            }
            
            // Unregistering first means no further broadcasts reach a container that is leaving
            // the canvas. Removing it from the canvas raises Unloaded.
            Messenger.Default.Unregister(this);
            m_parent.whiteBoardCanvas.Children.Remove(this);
        }
        /// <summary>
        /// 显示旋转
        /// </summary>
        public void CallRotate()
        {
            // Each call adds 270 degrees, which is clockwise in WPF, so the angle cycles 0 → 270 →
            // 180 → 90 → 0. A new group is built around the centre of the video's current size
            // instead of adding to the previous group.
            ang += 270;
            ang %= 360;
            // Rotation works only when the view holds a VideoControl.
            VideoControl child = Tool.FindVisualChild<VideoControl>(viewShow)[0];
            double newX = child.video.ActualWidth / 2;
            double newY = child.video.ActualHeight / 2;
            TransformGroup newTransGroup = new TransformGroup();
            newTransGroup.Children.Add(new RotateTransform(ang, newX, newY));
            // At 90 and 270 degrees the video lies sideways, so it is scaled by the grid's
            // height/width ratio to fit its long side into the grid's short side. Example: a
            // 600×450 grid gives 0.75.
            if (ang == 90 || ang == 270)
            {
                double scaleI = child.videoGrid.ActualHeight / child.videoGrid.ActualWidth;
                newTransGroup.Children.Add(new ScaleTransform(scaleI, scaleI, newX, newY));
            }

            child.video.RenderTransform = newTransGroup;
            currTransGroup = newTransGroup;
        }
        /// <summary>
        /// 预览结果
        /// </summary>
        public void CallReturn()
        {
            // Works in two modes. When a floating panel id is set and this container is topmost,
            // the float closes and the bar returns to the style saved by the REMEMBERbAR handler,
            // or to 0x60 while App.rememberBar holds 0xFFFFFFF, with the float-open style removed.
            // Otherwise the result view is shown.
            if (App.floatId != null && App.floatId != "" && ContainerIsTop())
            {
                ClosePPtControlFloat();
                controlBar.Styletype = App.rememberBar != 0xFFFFFFF ? App.rememberBar : 0x60;
                controlBar.Styletype = controlBar.Styletype.RemoveStyleType(StyleType.OPENORCLOSEFLOAT1);// 去掉最大化时的样式
            }
            else
            {
                PPTControl p = Tool.FindVisualChild<PPTControl>(viewShow)[0];
                if (p != null)
                {
                    //清空绘制数据
                    PaperPenMetaData paperpenData = GlobalPaperPenData.GetData(m_dataContext.ID);
                    
                    // The paper-pen index is set to 0xFFFFFFF before the result view appears, and
                    // for paper-pen courses the highlighted student is cleared.
                    if (paperpenData != null)
                        paperpenData.CurrentIndex = 0xFFFFFFF;
                    if (IsPaperPen())
                    {
                        FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                        if (stuAnsCtrl != null)
                        {
                            stuAnsCtrl.ClearSelStyle();
                        }
                    }
                    p.CallResult();
                    controlBar.Styletype = 0x60;
                }
            }
        }
        /// <summary>
        /// Moves the shared paper-pen index down by one and returns the arrow-button state from
        /// Tool.GetLeftRightBtnStatus. Example: index 3 of 10 students becomes 2, student 2 is
        /// selected, and the result is (true, 2, 10). From index 0 the index becomes -1, which
        /// stays stored, and the result is (false, -1, -1). With no data for the model ID it
        /// returns at once without touching the view.
        /// </summary>
        public Tuple<bool, int, int> CallPrePage()
        {
            bool b_ret = true;
            int ret = -2;
            int total = -2;
            PPTControl pP = Tool.FindVisualChild<PPTControl>(viewShow)[0];
            if (pP != null)
            {
                PaperPenMetaData info = null;
                if(g_StudentAns == null)
                {
                    info = GlobalPaperPenData.GetData(m_dataContext.ID);
                    if (info == null) return Tool.GetLeftRightBtnStatus(false, -1, -1);
                    info.CurrentIndex -= 1;
                    ret = info.CurrentIndex;
                    total = info.listStudents.Count;
                    if (info.CurrentIndex >= 0)
                    {
                        StudentItem studentItem = info.listStudents[info.CurrentIndex];
                        if (studentItem != null)
                        {
                            string studentId = studentItem.scoreInfo.uid;
                            if (IsPaperPen())
                            {
                                FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                                if (stuAnsCtrl != null)
                                {
                                    stuAnsCtrl.SetSelStuId(studentId);
                                }
                            }
                        }
                    }
                    else
                        b_ret = false;
                }
                // The view is refreshed with the data even when the index has gone below zero.
                // When g_StudentAns is set, info stays null here.
                pP.CallStudentAnsByPaperPenMetaData(info);
            }
            return b_ret ? Tool.GetLeftRightBtnStatus(true, ret, total) : Tool.GetLeftRightBtnStatus(false, -1, -1);
        }
        /// <summary>
        /// Mirror of CallPrePage in the upward direction: index 2 of 10 becomes 3 and student 3 is
        /// selected. Only the lower bound is checked, and the list is indexed with the new value,
        /// so the index has to be below listStudents.Count - 1 before the call.
        /// </summary>
        public Tuple<bool, int, int> CallNextPage()
        {
            bool b_ret = true;
            int ret = -2;
            int total = -2;
            PPTControl pP = Tool.FindVisualChild<PPTControl>(viewShow)[0];
            if (pP != null)
            {
                PaperPenMetaData info = null;
               if(g_StudentAns == null)
                {
                    info = GlobalPaperPenData.GetData(m_dataContext.ID);
                    if (info == null) return Tool.GetLeftRightBtnStatus(false, -1, -1);
                    info.CurrentIndex += 1;
                    ret = info.CurrentIndex;
                    total = info.listStudents.Count;
                    if (info.CurrentIndex >= 0)
                    {
                        StudentItem studentItem = info.listStudents[info.CurrentIndex];
                        if (studentItem != null)
                        {
                            string studentId = studentItem.scoreInfo.uid;
                            if (IsPaperPen())
                            {
                                FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                                if (stuAnsCtrl != null)
                                {
                                    stuAnsCtrl.SetSelStuId(studentId);
                                }
                            }
                        }
                    }
                    else
                        b_ret = false;
                }
                pP.CallStudentAnsByPaperPenMetaData(info);
            }
            return b_ret ? Tool.GetLeftRightBtnStatus(true, ret, total) : Tool.GetLeftRightBtnStatus(false, -1, -1); ;
        }
        public void AddUserControl(UserControl uc)
        {
            this.viewShow.Children.Add(uc);
        }
        /// <summary>
        /// A course counts as paper-pen when its PackType is "1". Many branches in this class split
        /// on this check.
        /// </summary>
        public bool IsPaperPen()
        {
            return m_parent.Course.PackType == "1";
        }
        private void SetPageZoom(PPTControl child)
        {
            // A worker thread checks child.isload in a loop. Once the page reports loaded, it
            // sends the expand value 150 one time through ExpandValueChange.
            Task task = new Task(() =>
            {
                while (true)
                {
                    if (child.isload)
                    {
                        ExpandValueChange(150);
                        break;
                    }
                }
            });
            task.Start();
        }
        public void CallMaxWindow()
        {
            // The drawing tools are hidden first. Each branch detaches the content element from
            // this container and hands it to a full-screen window sized to the screen width by the
            // screen height minus 56 (1080 → 1024). The element must be detached because a WPF
            // element can have only one parent; ReCallMaxWindow reverses the move.
            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), "", "hidden");
            Messenger.Default.Send<CmdMessagePack>(pack, "HIDEDRAWGROUP");
            if ("video" == m_dataContext.Type) //视频
            {
                // Video: the video grid moves into the window, and the video control's parent
                // becomes that window. A clone of the current rotation is re-centred for full
                // screen, so currTransGroup stays usable for the small view.
                VideoControl child = Tool.FindVisualChild<VideoControl>(viewShow)[0];
                child.grid.Children.Remove(child.videoGrid);
                ResourcePackgeWindow w = new ResourcePackgeWindow(this, m_dataContext.Type, child.videoGrid, null);
                w.Height = SystemParameters.PrimaryScreenHeight - 56;
                w.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
                child.SetParent(w);
                w.Show();
                m_parent.setWinParent(w);
                if (currTransGroup != null)
                {
                    TransformGroup newGroup = currTransGroup.Clone();
                    TransVideoFormGroup(ref child.video, ref newGroup,true);
                }
            }
            else    //资源题目
            {
                if (IsPaperPen())
                {
                    // Paper-pen: only one full-screen paper-pen window may exist. Nothing happens
                    // when the container holds no PPTControl.
                    System.Windows.Window winMaxPaperpen = WindowManager.GetWindow(WindowManager.PageType.kMaxPaperPenWindow); 
                    if (winMaxPaperpen != null) {
                        return;
                    }
                    // 纸笔
                    if (Tool.FindVisualChild<PPTControl>(viewShow).Count == 0) return;
                    PPTControl child = Tool.FindVisualChild<PPTControl>(viewShow)[0];
                    child.gridContent.Children.Remove(child.webBrowser);
                    child.gridContent.Children.Remove(child.webBrowserError);
                    // Once published, every type except choicevote gets a browser 1132/1920 of the
                    // screen width, for example 1132 on a 1920-wide screen or about 755 on a
                    // 1280-wide one.
                    if(IsPublish != SubjectStatus.INIT)
                    {
                        if (m_dataContext.Type != "choicevote")
                        {
                            child.webBrowser.Width = (1132.0 * System.Windows.SystemParameters.PrimaryScreenWidth) / 1920;
                            child.webBrowser.Height = SystemParameters.PrimaryScreenHeight - 56;
                        }
                    }
                   
                    FendaRio.PaperPen.MaxPaperPenResultWindow maxPaperpen = new FendaRio.PaperPen.MaxPaperPenResultWindow(this, child.webBrowser, child.webBrowserError);
                    maxPaperpen.Height = SystemParameters.PrimaryScreenHeight - 56;
                    maxPaperpen.Width = System.Windows.SystemParameters.PrimaryScreenWidth;

                    // The new bar takes this container's style bits plus 0x3C01, and the same
                    // button order as after dragging.
                    maxPaperpen.controlBar.Styletype = 0x3C01 | this.controlBar.Styletype;
                    maxPaperpen.controlBar.Sort(this.controlBar.TranslateSortedStringByDrag());

                    // Unpublished items other than link and ppt get a 144-high bar with a hidden
                    // expand slider, wired to ExpandValueChange and starting at 150.
                    if (m_dataContext.Status == "0" && "link" != m_dataContext.Type && "ppt" != m_dataContext.Type)
                    {
                        FendaRio.ViewModel.ProgressValueViewModel viewModel = new ViewModel.ProgressValueViewModel();

                        maxPaperpen.controlBar.Height = 144.0;

                        maxPaperpen.controlBar.progress.changeNotify = ExpandValueChange;
                        Tool.AddStyleTypeWithSorted(maxPaperpen.controlBar, StyleType.EXPAND, "01234657");
                        maxPaperpen.controlBar.progress.DataContext = viewModel;

                        viewModel.ProValue = 150;
                        maxPaperpen.controlBar.progress.Visibility = Visibility.Hidden;
                        maxPaperpen.controlBar.progress.Opacity = 0;
                    }
                    // Items not yet collected (Status "0" or "1") get the 150 zoom once their page
                    // loads. Status has to parse as an integer here.
                    if (int.Parse(m_dataContext.Status) < 2)
                        SetPageZoom(child);
                    maxPaperpen.IsPublish = IsPublish;
                    maxPaperpen.Show();
                    m_parent.setWinParent(maxPaperpen);
                }
                else
                {
                    // Other courses: only one full-screen window may exist, and only types in
                    // ResType.ListExamsType, link and ppt are moved into it.
                    System.Windows.Window winMax = WindowManager.GetWindow(WindowManager.PageType.kMaxWindow);
                    if (winMax != null) {
                        return;
                    }
                    if (ResType.ListExamsType.Contains(m_dataContext.Type) ||
                        "link" == m_dataContext.Type || "ppt" == m_dataContext.Type)
                    {
                        PPTControl child = Tool.FindVisualChild<PPTControl>(viewShow)[0];
                        child.gridContent.Children.Remove(child.webBrowser);
                        child.gridContent.Children.Remove(child.webBrowserError);
                        if (IsPublish != SubjectStatus.INIT)
                        {
                            if (m_dataContext.Type != "choicevote")
                            {
                                child.webBrowser.Width = (1132.0 * System.Windows.SystemParameters.PrimaryScreenWidth) / 1920;
                                child.webBrowser.Height = SystemParameters.PrimaryScreenHeight - 56;
                            }
                        }
                        // Same detach-and-resize as in the paper-pen branch, but the target is a
                        // ResourcePackgeWindow.
                        ResourcePackgeWindow w = new ResourcePackgeWindow(this, m_dataContext.Type, child.webBrowser, child.webBrowserError);
                        w.Height = SystemParameters.PrimaryScreenHeight - 56;
                        w.Width = System.Windows.SystemParameters.PrimaryScreenWidth;

                        w.controlBar.Styletype = 0x3C01 | this.controlBar.Styletype;
                        w.controlBar.Sort(this.controlBar.TranslateSortedStringByDrag());

                        // Here the slider is also skipped for scantron, while choicevote always
                        // gets it, whatever its status.
                        if (((m_dataContext.Status == "0" && "link" != m_dataContext.Type && "scantron" != m_dataContext.Type && "ppt" != m_dataContext.Type ) || m_dataContext.Type == "choicevote" ))
                        {
                            FendaRio.ViewModel.ProgressValueViewModel viewModel = new ViewModel.ProgressValueViewModel();
                            w.controlBar.Height = 144.0;

                            w.controlBar.progress.changeNotify = ExpandValueChange;
                            Tool.AddStyleTypeWithSorted(w.controlBar, StyleType.EXPAND, "01234657");
                            w.controlBar.progress.DataContext = viewModel;

                            viewModel.ProValue = 150;
                            w.controlBar.progress.Visibility = Visibility.Hidden;
                            w.controlBar.progress.Opacity = 0;
                        }
                        // scantron items never get the automatic zoom.
                        if (int.Parse(m_dataContext.Status) < 2 && "scantron" != m_dataContext.Type)
                            SetPageZoom(child);
                        // The new window's bar and its IsPublish copy this container's publish
                        // state.
                        if (IsPublish == SubjectStatus.INIT)
                        {
                            w.controlBar.SetPushOrPullStatus(SubjectStatus.INIT);
                        }
                        else if (IsPublish == SubjectStatus.PUSH)
                        {
                            w.controlBar.SetPushOrPullStatus(SubjectStatus.PUSH);
                        }
                        else if (IsPublish == SubjectStatus.PULL)
                        {
                            w.controlBar.SetPushOrPullStatus(SubjectStatus.PULL);
                        }
                        w.IsPublish = IsPublish;
                        w.Show();
                        m_parent.setWinParent(w);
                    }
                }
            }
        }
        /// <summary>
        /// Broadcasts a zoom value on EXPAND_VALUE_CHANGE, tagged with the model ID and addressed
        /// to PPTControl.
        /// </summary>
        private void ExpandValueChange(double value)
        {
            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(PPTControl), m_dataContext.ID, value);
            Messenger.Default.Send<CmdMessagePack>(pack, "EXPAND_VALUE_CHANGE");
        }
        /// <summary>
        /// When maximizing, every rotate and scale in the given group is re-centred on the primary
        /// screen's centre, for example (960, 540) on 1920×1080, changing that group in place. When
        /// restoring, the saved small-view group is applied instead.
        /// </summary>
        private void TransVideoFormGroup(ref MediaElement video,ref  TransformGroup newGroup, bool isToMax)
        {
            if (isToMax)
            {
                foreach (Transform tsm in newGroup.Children)
                {
                    if (tsm is RotateTransform)
                    {
                        var ro = tsm as RotateTransform;
                        ro.CenterX = SystemParameters.PrimaryScreenWidth / 2;
                        ro.CenterY = SystemParameters.PrimaryScreenHeight / 2;
                    }

                    if (tsm is ScaleTransform)
                    {
                        var sa = tsm as ScaleTransform;
                        sa.CenterX = SystemParameters.PrimaryScreenWidth / 2;
                        sa.CenterY = SystemParameters.PrimaryScreenHeight / 2;
                    }
                }

                video.RenderTransform = newGroup;
            }
            else
            {
                video.RenderTransform = currTransGroup;
            }
        }
        #region  开始放大，返回原界面窗口
        public void CallExpandWindow()
        {

        }
       /// <summary>
       /// Takes back the element that CallMaxWindow moved out. For questions, link and ppt, it goes
       /// back, with its error companion, into the first PPTControl. Once published it is shrunk to
       /// 650×370, except for choicevote; a null element means there is nothing to restore. For
       /// video, the grid returns, the parent is reset to this container, and the small-view
       /// rotation is applied again.
       /// </summary>
       public void  ReCallMaxWindow(string type,UIElement control, UIElement controlError)
        {
            if (ResType.ListExamsType.Contains(m_dataContext.Type) ||
                "link" == m_dataContext.Type || "ppt" == m_dataContext.Type)
            {
                if (control == null)
                    return;
                PPTControl child = Tool.FindVisualChild<PPTControl>(viewShow)[0];
                ChromiumWebBrowser cb = control as ChromiumWebBrowser;
                if (isPublish != SubjectStatus.INIT)
                {
                    if (m_dataContext.Type != "choicevote")
                    {
                        cb.Width = 650;
                        cb.Height = 370;
                    }
                }
                child.gridContent.Children.Add(control);
                child.gridContent.Children.Add(controlError);
            }
            else if ("video" == m_dataContext.Type) //视频
            {
                VideoControl child = Tool.FindVisualChild<VideoControl>(viewShow)[0];
                child.grid.Children.Add(control);
                child.SetParent(this);
                TransVideoFormGroup(ref child.video, ref currTransGroup,false);
            }
        }
        #endregion
        #region 发布
        public void CallPublish()
        {
            // INIT and PULL both lead to publishing, so a collected subject can be published
            // again. PUSH leads to collection.
            if (IsPublish == SubjectStatus.PULL || isPublish == SubjectStatus.INIT)
            {
                //发布
                m_parent.mainGrid.Children.Add(m_parent.loading);
                m_parent.loading.loadText.Text = "发布中";
                // The paper-pen help window appears only while the user's hasPaperPenclass flag is
                // "0". The flag is then set to "1", so the window shows once.
                if (IsPaperPen() && App.publicUserData.userInfo.data.hasPaperPenclass == "0")
                {
                    m_parent.OnShowHelpWindow();
                    App.publicUserData.userInfo.data.hasPaperPenclass = "1";
                }
                FendaRio.Protocol.PushSubject ps = new Protocol.PushSubject(m_dataContext.ID,
                                                    m_dataContext.Key,
                                                    m_parent.Course.ClassBagid);
                // The callback may arrive off the UI thread, so each branch hands its work to the
                // Dispatcher. (0,0) is success, (1,20010) sends CheckBeginingClass, (-1,-2)
                // reports PublishFail, and any other code is only logged.
                ps.SendAsync(new RespondCallbackHandler((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            RetPushSubject RetPush = ret as RetPushSubject;
                            // The server message becomes the answer id used by the later pull,
                            // result-page and drawing lookups.
                            m_dataContext.AnsID = RetPush.data.msg;
                            ZGExercise.kExerciseType subjectType = ZGTool.GetSubjectType(m_dataContext);
                            evExercise.EventPublish(m_dataContext.AnsID, subjectType);
                            PPTControl pptControl = Tool.FindVisualChild<PPTControl>(this.viewShow)[0];
                            #region 记录题目绘制数据
                            // Strokes drawn before publishing were stored under the model key.
                            // They are copied to the new answer id, for both the current page
                            // address and the WordMaxWindow entry, so that lookups by answer id
                            // find them.
                            if (pptControl.webBrowser != null)
                            {
                                StrokeCollection drawData = GlobalDetailShadeMask.GetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_dataContext.Key, pptControl.webBrowser.Address);
                                if (drawData != null) GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_dataContext.AnsID, pptControl.webBrowser.Address, drawData);
                                StrokeCollection statisticData = GlobalDetailShadeMask.GetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_dataContext.Key, "WordMaxWindow");
                                if (statisticData != null) GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_dataContext.AnsID, "WordMaxWindow", statisticData);
                            } 
                            #endregion
                            m_parent.Course.StatusID = RetPush.data.msg;
                            m_dataContext.StatusID = m_parent.Course.StatusID;
                            PPTControl child = this.viewShow.FindName("ppt_exam_view") as PPTControl;
                            // The order here: the view's corner bar switches to the collect state,
                            // then the IsPublish setter stores Status "1" and sends hasPush, then
                            // the full-screen window opens, and only then is PublishSucceed sent.
                            child.SetRightTopBarStatus(SubjectStatus.PULL);
                            IsPublish = SubjectStatus.PUSH;
                            CallMaxWindow();
                            //成功返回数据给WindowCourse
                            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                                m_dataContext.ID, "PublishSucceed");
                            Messenger.Default.Send<CmdMessagePack>(pack, "CmdFromContainer");
                        });
                    }
                    else if (s == 1 && i == 20010)
                    {
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                                                     m_dataContext.ID, "CheckBeginingClass");
                            Messenger.Default.Send<CmdMessagePack>(pack, "CmdContainerToMaxWindow");
                        });
                    }
                    else if (s == -1 && i == -2)
                    {
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            //返回数据给WindowCourse
                            CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                                m_dataContext.ID, "PublishFail");
                            Messenger.Default.Send<CmdMessagePack>(pack, "CmdFromContainer");
                        });
                    }
                    else
                    {
                        logHelper.Error(GetType(), "s=" + s + ",i=" + i, null);
                    }

                    // This is queued after whichever branch ran, so the loading overlay is removed
                    // and its text reset for every outcome.
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        m_parent.loading.loadText.Text = "加载中";
                        m_parent.mainGrid.Children.Remove(m_parent.loading);
                    });
                }));
            }
            else
            {
                //下课

                //下课数据
                //1.提交人数：判断是否全部提交
                if (IsPaperPen())
                {
                    // 纸笔做题
                    FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                    // Paper-pen collection asks for confirmation only when students are still
                    // missing, and the OK button runs RequestPull. Without a student answer panel,
                    // the request is sent straight away.
                    if (stuAnsCtrl != null)
                    {
                        int nNoSubmitCount = stuAnsCtrl.GetNoSubmitCount();
                        if (nNoSubmitCount > 0)
                        {
                            MessageBoxResult result = WelnetorMessageBox.ShowMessage("还有" + nNoSubmitCount + "人未提交，确定收取吗？",
                                "收取", "取消", 0, "");
                            WelnetorMessageBox.welnetorBox.GetResult = () =>
                            {
                                if (WelnetorMessageBox.GetStatus() == MessageBoxResult.OK)
                                {
                                    RequestPull();
                                }
                            };
                        
                        }
                        else if (0 == nNoSubmitCount)
                        {
                            RequestPull();
                        }
                    }
                    else
                    {
                        // 系统题
                        RequestPull();
                    }
                }
                else
                {
                    // Other courses first ask the server for submission counts.
                    PopupUnsubmitWin(m_dataContext);
                }
            }
        }

        private void PopupUnsubmitWin(ClassPackageModel DataPackage)
        {
            int nNoSubmitCount = -1;
            // Counts come from ProtocolGetExaming for the subject's StatusID. Example: totaluser
            // 40 and submitcount 35 give 5 missing, so the user is asked before RequestPull; 0
            // missing pulls at once. A negative difference shows nothing and sends nothing, and a
            // parse failure is logged and shown in a message box.
            ProtocolGetExaming getExaming = new ProtocolGetExaming(DataPackage.StatusID);
            getExaming.SendAsync(new RespondCallbackHandler((int s, int i, object ret) =>
            {
                if (s == 0 && i == 0)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            RetExaming retobj = ret as RetExaming;
                            int nNumCount = int.Parse(retobj.data.totaluser);
                            int nSubmitCount = int.Parse(retobj.data.submitcount);
                            nNoSubmitCount = nNumCount - nSubmitCount;
                            if (nNoSubmitCount > 0)
                            {
                                MessageBoxResult result = WelnetorMessageBox.ShowMessage("还有" + nNoSubmitCount + "人未提交，确定收取吗？",
                                    "收取", "取消", 0, "");
                                WelnetorMessageBox.welnetorBox.GetResult = () =>
                                {
                                    if (WelnetorMessageBox.GetStatus() == MessageBoxResult.OK)
                                    {
                                        RequestPull();
                                    }
                                    else
                                    {
                                        //返回继续做题
                                    }
                                };
                                
                            }
                            else if (0 == nNoSubmitCount)
                            {
                                RequestPull();
                            }
                        }
                        catch (Exception ex)
                        {
                            logHelper.Error(GetType(), "数据解析错误!", ex);
                            WelnetorMessageBox.ShowMessage("数据解析错误！", "确认", "取消", 0, "");
                            nNoSubmitCount = -1;
                        }
                   });
                }
                else if (s == -1 && i == -2)
                {
                    //返回数据给WindowCourse
                    CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                        null, "PullFail");
                    Messenger.Default.Send<CmdMessagePack>(pack, "CmdFromContainer");
                    nNoSubmitCount = -1;
                }
                else
                {
                    nNoSubmitCount = -1;
                }
            }));
        }
        //请求下课
        public void RequestPull()
        {
            // Sends the pull for the current answer id. On (0,0) the UI thread sets IsPublish to
            // PULL, which stores the collected state and may schedule the result page, and then
            // reports the event. For paper-pen courses it also sets isCorrect to 2 on the drawn
            // result, when one exists.
            FendaRio.Protocol.PullSubject ps = new FendaRio.Protocol.PullSubject(m_dataContext.AnsID, m_parent.Course.ClassBagid);
            ps.SendAsync((int s, int i, object ret) => 
            {
                if (s == 0 && i == 0)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        IsPublish = SubjectStatus.PULL;

                        ZGExercise.kExerciseType subjectType = ZGTool.GetSubjectType(m_dataContext);
                        evExercise.EventPull(m_dataContext.AnsID, subjectType);
                        if (IsPaperPen())
                        {
                            FendaRio.PaperPen.StuAnswerControl stuAnsCtrl = App.GetStuAnswerControl(m_dataContext.AnsID);
                            if (PaperPen.DrawControlItems.ResultItems.ContainsKey(m_dataContext.AnsID))
                            {
                                PaperPen.DrawControlItems.ResultItems[m_dataContext.AnsID].isCorrect = 2;
                            }
                            //显示成果
                            Action action = () =>
                            {
                                // After 700 ms a worker thread sends allstop on UPDATE_ANSWERTIME
                                // for this answer id.
                                Thread.Sleep(700);
                                CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(FendaRio.PaperPen.StuAnswerControl), m_dataContext.AnsID, "allstop");
                                Messenger.Default.Send<CmdMessagePack>(pack, "UPDATE_ANSWERTIME");
                            };
                            Task task = new Task(action);
                            task.Start();
                        }
                        //普通界面才跳转预览图
                        CallMaxWindow();

                        //发送消息关闭文字控件
                        Messenger.Default.Send<String>("", "TEXTCONTROLMIN");
                        //成功，返回数据给WindowCourse
                        CmdMessagePack succeedPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                            m_dataContext.ID, "PullSucceed");
                        // Success ends with the full-screen window, a TEXTCONTROLMIN broadcast and
                        // then PullSucceed. (-1,-2) gives PullFail, and any other code does
                        // nothing.
                        Messenger.Default.Send<CmdMessagePack>(succeedPack, "CmdFromContainer");
                    });
                }
                else if (s == -1 && i == -2)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        //返回数据给WindowCourse
                        CmdMessagePack pack = new CmdMessagePack(this.GetType(), typeof(WindowCourse),
                            m_dataContext.ID, "PullFail");
                        Messenger.Default.Send<CmdMessagePack>(pack, "CmdFromContainer");
                    });
                }
            });           
        }
        #endregion

        #region 设置界面相对窗口的位置等
        public void SetSubWindowStyle(double top, double left, object datacontext)
        {
            
            // Has to run before publishing or collecting. It sets m_dataContext, builds the inner
            // view and registers that view as ppt_exam_view, the name the IsPublish setter and the
            // publish callback look up.
            ControlContainer root = this;
            int width = 0;
            int height = 0;
            ClassPackageModel classpak = datacontext as ClassPackageModel;
            m_dataContext = classpak; 
            UserControl userc = FactoryContainerSubview(classpak);
            root.viewShow.Children.Add(userc);
            viewShow.RegisterName("ppt_exam_view", userc);
            uint BarState = 0;
            // Question types map Status to a publish state: "0" → INIT, "1" → PUSH, and 2 or above
            // → PULL with bar 0x60. These assignments run the full IsPublish setter, so reopening
            // a published item sends hasPush again.
            switch (classpak.Type) //ppt资源题目
            {
                case "ans":
                case "fillblank":
                case "choice":
                case "choicevote":
                case "multichoice":
                case "spell":
                case "scantron":
                case "sys":
                    {
                        if (m_dataContext.Status == "0")
                        {
                            BarState = 0xE0;
                            IsPublish = SubjectStatus.INIT;
                        }
                        else if (m_dataContext.Status == "1")
                        {
                            BarState = 0xE0;
                            IsPublish = SubjectStatus.PUSH;
                        }                            
                        else if (int.Parse(m_dataContext.Status) >= 2)
                        {
                            BarState = 0x60;
                            IsPublish = SubjectStatus.PULL;   
                        }
                            
                        // Question windows are 730×534.
                        width = 730;
                        height = 534;
                        break;
                    }
                case "audio":
                    {
                        // Audio gets a short 730×182 window whose first row is 118 high.
                        BarState = 0x40;
                        width = 730;
                        root.GridRow0.Height = new GridLength(118);
                        height = 182;
                        break;
                    }
               
                case "video":
                    {
                        BarState = 0x70;
                        width = 730;
                        height = 534;
                        break;
                    }
                case "link":
                case "ppt":
                    {
                        BarState = 0x60;
                        width = 730;
                        height = 534;
                        break;
                    }
                default:

                    {
                        BarState = 0x60;
                        width = 730;
                        height = 534;
                        break;
                    }
            }
            root.controlBar.Styletype = BarState;
            // The item matching the course's ExtID with Status "1" is set to PUSH, whatever its
            // type.
            if (classpak.ID == m_parent.Course.ExtID
                && classpak.Status == "1")//发布资源决定最大按钮是否显示
            {
                IsPublish = SubjectStatus.PUSH;
            }
            root.Height = height;
            root.Width = width;
            // top and left are canvas coordinates, set through the Canvas attached properties.
            SetValue(Canvas.TopProperty, top);
            SetValue(Canvas.LeftProperty, left);
        }    
        /// <summary>
        /// Only audio and video get their own view. Every other type, including scantron and
        /// unknown types, gets a PPTControl.
        /// </summary>
        private UserControl FactoryContainerSubview(ClassPackageModel datacontext)
        {
            UserControl child = null;
            switch (datacontext.Type) //ppt资源题目
            {
                case "link":
                case "ppt":
                case "sys":
                case "ans":
                case "fillblank":
                case "choice":
                case "choicevote":
                case "multichoice":
                case "spell":
                    {
                        child = new PPTControl(datacontext, this);
                        break;
                    }
                case "audio":
                    {
                        child = new AudioControl(datacontext);
                        break;
                    }
                case "video":
                    {
                        child = new VideoControl(datacontext,this);
                        break;
                    }
                default:
                    {
                        child = new PPTControl(datacontext, this);
                        break;
                    }//其它
            }
            return child;
        }
        #endregion

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
            // Any click inside the container brings it to the front.
            OnSelectedThisWindow();

        }
        public void OnSelectedThisWindow()
        {
            // A result of -1 leaves the z-order alone. Otherwise the parent's sp and pop elements
            // move one above this container, so they stay in front of it.
            int newZIndex = Tool.SetElementToCanvasTop(m_parent.whiteBoardCanvas, this);
            if (newZIndex != -1)
            {
                Panel.SetZIndex(m_parent.sp, newZIndex + 1);
                Panel.SetZIndex(m_parent.pop, newZIndex + 1);
            }
            ShowClickWindowBar(m_parent.whiteBoardCanvas, this);
        }
        //选中的窗口突出显示
        private void ShowClickWindowBar(Canvas canvas, ControlContainer element)
        {
            // Only the selected container shows its bar; all other containers on the canvas hide
            // theirs.
            var selectedChildren = from c in canvas.Children.OfType<ControlContainer>()
                                   where (c != element)
                                   select c;
            if (selectedChildren.Count() > 0)
            {
                foreach (var child in selectedChildren)
                {

                    child.controlBar.Visibility = Visibility.Hidden;
                }
            }
            element.controlBar.Visibility = Visibility.Visible;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs after removal in CallClose: the inner view is emptied and the parent picks a
            // new topmost control.
            viewShow.Children.Clear();
            m_parent.SelectTopControl();
        }
        ~ControlContainer()
        {
        }

        public void ClosePPtControlFloat()
        {
            // Only the topmost container closes the float panel of its first PPTControl.
            if (ContainerIsTop())
            {
                var child = Tool.FindVisualChild<PPTControl>(this)[0];
                child.CloseFloatPlate();
            }
        }
        private bool ContainerIsTop()
        {
            bool b = false;
            IEnumerable<ControlContainer> items = m_parent.whiteBoardCanvas.Children.OfType<ControlContainer>();
            // Topmost means having the highest ZIndex among the containers on the parent canvas,
            // so all containers sharing that value count as topmost. This container's ZIndex is
            // also written to the console.
            int max = items.Select(x => Panel.GetZIndex(x)).Max();
            Console.WriteLine(Panel.GetZIndex(this));
            if (Panel.GetZIndex(this) == max)
                b = true;
            return b;
        }
    }
}
