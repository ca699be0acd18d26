/*
 * Runs the teacher's card view for one question package, from answering (status 1) through
 * collection or grading (statuses 2 and 3) to the finished state (status 4). DataPackage.Status,
 * Biz and Type choose nearly every branch. Per-question state lives in an Item shared by AnsID
 * through DrawControlItems.ResultItems, so a constructed control must go through Init, which binds
 * that item, before its handlers can work. Pen points reach a per-AnsID queue that a 41 ms timer
 * drains onto cards or into a recognition queue, and a 500 ms timer takes one recognition result
 * at a time and submits it after a single preview fetch. Three-second timers poll scores to move
 * the cards on, a one-second timer drives the answering clock, and failed requests wait in a
 * per-AnsID list that the retry click replays.
 */
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.Models;
using FendaRio.PaperPen;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.ZhuGe.Module;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// StuAnswerControl.xaml 的交互逻辑
    /// </summary>
    public partial class StuAnswerControl : UserControl
    {
        ViewModel.StudentTextDataViewModel m_datas = new StudentTextDataViewModel();

        /// <summary>
        /// Resolved once from the MvvmLight default container when the control is built.
        /// ControlMouseDown uses it to record a look-at-student event, but only in the finished
        /// states.
        /// </summary>
        private ZGExercise evExercise =
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ZGExercise>();

        /// 数据
        private ClassPackageModel dataPackage;
        /// <summary>
        /// Status holds a numeric string that many methods pass straight to int.Parse, so a
        /// non-numeric value throws in those places. Biz and Type decide whether a package collects
        /// or grades, and AnsID keys every shared queue, item and retry list.
        /// </summary>
        public ClassPackageModel DataPackage
        {
            get { return dataPackage; }
            set { dataPackage = value; }
        }
        /// <summary>
        /// The latest successful score response. sureBtn_Click, CallNextStudent, CallPreStudent and
        /// CallSaveGlobalData read it without a null check, so a score fetch must have succeeded
        /// before they run.
        /// </summary>
        private RetExamScore m_examScore;

        /// <summary>
        /// These are System.Timers timers, which raise Elapsed on pool threads; that is why every
        /// handler reaches the UI through the Dispatcher. This one drives the one-second answering
        /// clock through UpdateSubmitStatus.
        /// </summary>
        Timer timer = new Timer();
        /// <summary>
        /// Grading poll. It fires every 3 s once InitTimer has attached OnCorrect and some later
        /// step has enabled it.
        /// </summary>
        Timer correcttimer = new Timer();
        /// <summary>
        /// Collection poll. It fires every 3 s once InitTimer has attached OnGet and some later
        /// step has enabled it.
        /// </summary>
        Timer gettimer = new Timer();
        /// <summary>
        /// Counted down by OnCountDown, which stops it when nCountDown reaches 0 or below.
        /// </summary>
        Timer countdownTimer = new Timer();
        /// <summary>
        /// Drains the per-AnsID pen-point queue every 41 ms. The constructor starts it outside
        /// status 4, and the CLOCK message pauses and resumes it.
        /// </summary>
        Timer timerCmj = new Timer();
        /// <summary>
        /// Takes one recognition result per tick and hands it to OnSubmit. ExpandTime switches its
        /// interval between 500 and 1500 ms.
        /// </summary>
        Timer timerSubmit = new Timer();
        /// <summary>
        /// Holds the position of the selected card; -1 means none.
        /// </summary>
        int nCurrentSelectItem = -1;
        /// <summary>
        /// Uid of the student whose page is shown. ShowStudentAns(zoom) redraws only this student,
        /// and an empty string matches no model, so nothing is redrawn.
        /// </summary>
        string strSelStuId = "";
        /// <summary>
        /// Pen manager shared with the rest of the program. It starts and stops answering, exposes
        /// each student's pen connection state and takes stored recognition results back.
        /// </summary>
        RbControlManager manaInstance = RbControlManager.CreateInstance();

        /// <summary>
        /// Shared per AnsID in DrawControlItems.ResultItems; Init assigns it.
        /// </summary>
        Item drawitem = null;

        /// <summary>
        /// Entry count of the last student list fetched, which can exceed the number of cards. It
        /// feeds the x/total counters, the compare threshold and GetNoSubmitCount.
        /// </summary>
        int nTotalCount = 0;
        bool bChoiceType = false;

        int nCountDown = 0;
        /// <summary>
        /// True once collection has finished. For Biz "336" it decides which poll OnShowNetError
        /// stops and which canvases TryAgainMouseDown shows again.
        /// </summary>
        bool bFinishGet = false;
        public MaxPaperPenResultWindow ParentWindow { get; set; }
        /// <summary>
        /// The distribution page built by ShowColumnResult. Its GotStudentAns runs after each
        /// switch.
        /// </summary>
        public ColumnResult subRemarked { get; set; }

        /// <summary>
        /// Besides marking strokes for re-queuing, it lets OnShowNetError show handwriting failures
        /// while the package is in status 2.
        /// </summary>
        bool bLastException = false;
        /// <summary>
        /// Base step in milliseconds. It sets the submit-queue interval and the sleep between
        /// isLoadPointList checks.
        /// </summary>
        int nTimeout = 500;
        /// <summary>
        /// One retry counter shared by InitStuControl, CorrectStuControl and GotStudentAns. A
        /// success resets it, and the call after a third failure resets it and gives up.
        /// </summary>
        int nLoopCount = 0;
        /// <summary>
        /// Used by OnSubmit only to check that the last stroke list encodes to a non-empty trail.
        /// </summary>
        robot pRobot = new robot();

        /// <summary>
        /// Screen height less 56. It is set in the constructor and again on every Loaded, and
        /// PopTrail places its overlay with it.
        /// </summary>
        double dDeviceHeith = 0;
        double dDeviceWidth = 0;
        /// <summary>
        /// Grid sizes for the gap row, gap column, card column, card row and one gap-plus-card
        /// line. All stay 0 until the first Loaded event scales them, so row definitions made
        /// before that have zero height.
        /// </summary>
        double dRowSplit = 0;
        double dColSplit = 0;
        double dColWidth = 0;
        double dRowHeight = 0;
        double dOneLineHeight = 0;
        /// <summary>
        /// Set by the first Loaded event. Later loads skip the one-time scaling and only toggle the
        /// wide page.
        /// </summary>
        public bool bLoad = false;

        /// <summary>
        /// 1 while a student's handwriting is loading, 0 once it has loaded.
        /// </summary>
        Dictionary<string, int> HandwriteLoadDic = new Dictionary<string, int>();
        /// <summary>
        /// Designer path. It builds the visual tree but sets no package, so DataPackage stays null;
        /// UserControl_UnLoaded checks for a null package before using it.
        /// </summary>
        public StuAnswerControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The browser address last set by ShowResultURL or ShowStudentAns.
        /// </summary>
        string m_lastAddress = "";
        /// <summary>
        /// Failure counter for ContinueCorrect's score request.
        /// </summary>
        int nContinueLoopCount = 0;
        /// <summary>
        /// Failure counter for GetDrawPoint's point-list request.
        /// </summary>
        int nPointLoopCount = 0;
        /// <summary>
        /// Uids with stored strokes. While empty, DrawByPoints fetches handwriting for every
        /// student.
        /// </summary>
        Dictionary<string, string> uidPoint = new Dictionary<string, string>();
        /// <summary>
        /// Reads the package and the screen size, sets the choice flag and subscribes to two
        /// messenger tokens. The visual tree and the shared item are set up later by Init, so
        /// handlers that reach drawitem need Init to have run first.
        /// </summary>
        public StuAnswerControl(ClassPackageModel datacontext)
        {
            // The height 56 px less than the screen height matches the full-screen trail and
            // compare windows.
            dDeviceHeith = SystemParameters.PrimaryScreenHeight - 56;
            dDeviceWidth = SystemParameters.PrimaryScreenWidth;
            DataPackage = datacontext;
            // Sets the choice flag; it is passed to ClearNote and sent with the CLASSID message.
            if (DataPackage.Biz == "300" || DataPackage.Biz == "007" || DataPackage.Type == "1"
                || DataPackage.Type == "9" || DataPackage.Type == "choice" || DataPackage.Type == "multichoice")//选择题
            {
                bChoiceType = true;
            }
            // OnUpdateAnswerTime checks the AnsID carried in pack.id itself, so a message about
            // another question changes nothing there.
            Messenger.Default.Register<CmdMessagePack>(this, "UPDATE_ANSWERTIME", (pack) =>
            {
                // The task only queues work back to the dispatcher, so answer-time updates always
                // run on the UI thread and never block the sender.
                new Task(() =>
                {
                    Dispatcher.InvokeAsync(() => { OnUpdateAnswerTime(pack); });
                }).Start();
            });

            // Adds a student matched during answering to the waiting list that the allstop loop
            // walks. In any status other than 1 the message is ignored.
            Messenger.Default.Register<CmdMessagePack>(this, "NOTIFYUPDATELIST", (pack) =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    
                    //解决题目时间调整后学生上传答案瞬间消失问题，根据学生发送的唯一标识过滤即可。
                   if(DataPackage.Status == "1")
                    {
                        // drawitem is assigned in Init, so this handler expects Init to have run.
                        // The match is by substring, so an id contained in an existing entry
                        // counts as already present.
                        if (String.IsNullOrEmpty(drawitem.unsubmitList.Find(t => t.Contains(pack.id))))
                        {
                            drawitem.unsubmitList.Add(pack.id);
                            logHelper.Info(this.GetType(), "单人匹配后小卡片在线学生数：" + drawitem.unsubmitList.Count);
                        }                     
                    }
                        
                    
                });
            });

            // The point-draining and submit timers start in every status except 4.
            if (!(int.Parse(DataPackage.Status) == 4))
            {
                // InitTimerCmj starts the 41 ms point drain, and InitSubmitTimer starts the
                // recognition queue at 500 ms. Both keep running until stopped or closed
                // elsewhere.
                InitTimerCmj();
                InitSubmitTimer();
            }
        }

        bool IsMax = false;
        /// <summary>
        /// "BEGIN_DRAW" pauses the 41 ms point-drain timer, and any other token resumes it.
        /// </summary>
        public void StartDrawRealTimePoint(string token)
        {
            if (token == "BEGIN_DRAW")
            {
                // Points keep arriving in the queue while the drain is paused. The first tick
                // after resuming draws all of them in one pass.
                timerCmj.Enabled = false;
                Console.WriteLine("停止Clock");
            }
            else
            {
                timerCmj.Enabled = true;
                Console.WriteLine("开启时钟");
            }
        }

        public void SetParentWindow(MaxPaperPenResultWindow _parent)
        {
            ParentWindow = _parent;
        }

        /// <summary>
        /// The constructor that takes a package does not call InitializeComponent; this method
        /// does. Items are shared per AnsID through DrawControlItems.ResultItems. Reopening a
        /// question reuses its lists and start time, and only a new item starts answering.
        /// </summary>
        public void Init(MaxPaperPenResultWindow _parent)
        {
            InitializeComponent();
            // Shows the submit panels. Nothing else on the right side is reset here.
            InitRightWindowStyle();
            ParentWindow = _parent;
            if (DrawControlItems.ResultItems.ContainsKey(DataPackage.AnsID))
            {
                drawitem = DrawControlItems.ResultItems[DataPackage.AnsID];
            }
            else
            {
                drawitem = new Item();
                drawitem.startTime = DateTime.Now;
                DrawControlItems.ResultItems.Add(DataPackage.AnsID, drawitem);
                manaInstance.StartAnswer();
            }

            // Statuses 2 to 4 resume an existing question. In status 2 or 3, an item whose
            // isCorrect is not 0 is left alone, and nothing is fetched for it.
            if (int.Parse(DataPackage.Status) >= 2)
            {
                if (int.Parse(DataPackage.Status) == 4)
                {
                    // In status 4, answers are loaded only when none are cached on the shared
                    // item.
                    if (drawitem.m_stuModel.Count == 0)
                    {
                        // Clears the loading flags, so GotStudentAns starts with no card marked as
                        // loading.
                        HandwriteLoadDic.Clear();
                        GotStudentAns();
                    }
                }
                else
                {
                    if (drawitem.isCorrect == 0
                        && (int.Parse(DataPackage.Status) == 3 || int.Parse(DataPackage.Status) == 2))
                    {
                        // bLastException marks a resumed session. Strokes fetched in status 2 are
                        // then queued again for recognition.
                        bLastException = true;
                        // Attaches the poll handlers with both polls off. UpdateCorrectSource
                        // enables one of them once the point list has loaded.
                        InitTimer();
                        // Emptied so that only the uids in this point-list response limit which
                        // handwriting DrawByPoints fetches.
                        uidPoint.Clear();
                        // GetDrawPoint and ContinueCorrect run side by side. UpdateCorrectSource
                        // waits for isLoadPointList before enabling a poll, so either response may
                        // come back first.
                        GetDrawPoint();
                        ContinueCorrect();
                    }
                }
            }
            else if (DataPackage.Status == "1")
            {
                //待开始时都是重新开始
                InitStuControl();
                // The polls are prepared here with their timers off. InitStuControl later enables
                // only the clock, once the student list arrives.
                InitTimer();
                // Announces this question's AnsID and choice flag to RbControlManager under the
                // CLASSID token.
                var message = new CmdMessagePack(this.GetType(), typeof(RbControlManager),
                    DataPackage.AnsID, bChoiceType);
                Messenger.Default.Send(message, "CLASSID");
            }
            
            // Registered in Init, so network errors are shown only after Init.
            Messenger.Default.Register<CmdMessagePack>(this, "NETWORK_ERROR", (pack) =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    OnShowNetError(pack);
                });
            });

            // CancelNotify is attached only when the whole parent chain exists.
            if (null != ParentWindow)
            {
                if (null != ParentWindow.m_parent)
                {
                    if (null != ParentWindow.m_parent.m_parent)
                    {
                        ParentWindow.m_parent.m_parent.cancelNotify += CancelNotify;
                    }
                }
            }
        }

        /// <summary>
        /// pack.id must have exactly three ':'-separated parts, and the first part must be this
        /// AnsID. Other questions and malformed ids are ignored. Only failures whose message
        /// contains the network-error text are queued for retry; other failures are dropped.
        /// </summary>
        private void SubmitPoint(CmdMessagePack pack, List<object> points)
        {
            if (pack == null || points == null) return;
            // For an id of the form AnsID:key:extra, the middle part becomes the point key sent to
            // the server. Ids with two or four parts return here.
            var arr = pack.id.Split(new char[] { ':' });
            if (arr.Length != 3) return;
            if (arr[0] != DataPackage.AnsID) return;
            // The point list is passed by ref and encoded into a single string for the request.
            var str = Tool.ConvertRobotPointToSting(ref points);
            var sa = new ProtocolPenPoints(DataPackage.AnsID, ref str,arr[1]);
            sa.SendAsync((int i, int s, object ret) =>
            {
                if (i == 0 && s == 0)
                {
                    var md = GlobalPaperPenData.GetData(DataPackage.ID);
                    // Records the middle id part as uploaded in the package's global data.
                    md.SubmitPointNumSet.Add(arr[1]);
                    logHelper.Info(GetType(), arr[1] + "上传罗博点到服务端成功");
                }
                else
                {
                    if (ret.ToString().Contains("网络异常"))
                    {
                        // Queued with no pack. ExecuteRequest resends ProtocolPenPoints entries up
                        // to four times in total.
                        PaperPenTool.AddRequestList(DataPackage.AnsID, sa, null);
                    }
                }
            });
        }
        /// <summary>
        /// Each failure retries at once and adds one to nPointLoopCount. On the fifth failure the
        /// request is queued for TryAgain instead. The counter is reset only at that point, not on
        /// success, so the five attempts are counted across calls.
        /// </summary>
        private void GetDrawPoint()
        {
            if(nPointLoopCount == 5)
            {
                nPointLoopCount = 0;
                // The request is parked in the retry list instead of being sent now.
                ProtocolGetPointData t = new ProtocolGetPointData(DataPackage.AnsID);
                PaperPenTool.AddRequestList(DataPackage.AnsID, t,null);
            }
            else
            {
                var gpd = new ProtocolGetPointData(DataPackage.AnsID);
                gpd.SendAsync((int s, int i, object ret) =>
                {
                    // Both codes 0 mean success. ret is then a RetPointInfo whose data list may
                    // hold null entries.
                    if (s == 0 && i == 0)
                    {
                        var r = ret as RetPointInfo;
                        var data = r.data;
                        int count = data.Count;
                        for (int k = 0; k < count; k++)
                        {
                            if (data[k] == null)
                                continue;
                            string uid = data[k].uid;
                            // A uid is added on every response, with no check for duplicates.
                            drawitem.submitList.Add(uid);
                            // uidPoint lists the students that have stored strokes. DrawByPoints
                            // later fetches handwriting only for these students.
                            if (!uidPoint.ContainsKey(uid))
                            {
                                uidPoint.Add(uid, "");
                            }
                            else
                            {
                                uidPoint[uid] = "";
                            }
                            // Each listed student's note is cleared with the choice flag before
                            // the list is marked as loaded.
                            PenCommonTool.ClearNote(DataPackage.AnsID, uid, bChoiceType);
                        }
                        // Set only after the whole list is processed. The tasks in
                        // UpdateCorrectSource check this flag before starting the polling timers.
                        drawitem.isLoadPointList = true;
                    }
                    else
                    {
                        nPointLoopCount++;
                        GetDrawPoint();
                    }
                });
            }
            
        }
        /// <summary>
        /// Status 3 means collection has ended (bFinishGet true); status 2 means it is still
        /// running. Both put the item into state 2. The score request retries at once up to three
        /// times. The third failure resets the counter and stops without showing anything.
        /// </summary>
        private void ContinueCorrect()
        {
            if (int.Parse(DataPackage.Status) == 3)
            {
                bFinishGet = true;
                drawitem.isCorrect = 2;
            }
            else if (int.Parse(DataPackage.Status) == 2)
            {
                bFinishGet = false;
                drawitem.isCorrect = 2;
            }

            // Points the browser at the whole-question page. Each recursive retry calls this again
            // before its new request.
            ShowResultURL(DataPackage.AnsID);
            // Trace: the first request fails and the counter becomes 1, and two more requests go
            // out at 1 and 2. After the third failure the counter reaches 3, and the next call
            // resets it without sending, so at most three requests go out.
            if (nContinueLoopCount == 3)
            {
                nContinueLoopCount = 0;
            }
            else
            {
                // The score request is keyed by AnsID, class bag id and question type.
                ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
                t.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        nContinueLoopCount = 0;
                        var r = ret as RetExamScore;
                        m_examScore = r;
                        var md = new PaperPenMetaData(r);

                        // nTotalCount is taken from this response before the grid is built.
                        var list = md.raw_data.data.list;
                        nTotalCount = list.Count;

                        SetRightPageStatus(m_examScore.data.quesType);
                        // Builds the card grid from this response and arms the matching poll.
                        UpdateCorrectSource(ref md);
                    }
                    else
                    {
                        nContinueLoopCount++;
                        ContinueCorrect();
                    }

                });


            }
        }

        /// <summary>
        /// Rebuilds the card grid from a score response when grading resumes. Status "0" counts as
        /// done and "2" as in progress. For any other status, the card state depends on whether the
        /// package is in status 2 or 3.
        /// </summary>
        private void UpdateCorrectSource(ref PaperPenMetaData md)
        {
            var ret = md.raw_data;
            var list = ret.data.list;
            nTotalCount = list.Count;
            ShowCompare();
            // Counts the cards placed. The count becomes each model's Index and its m_modelControl
            // key, so cards are numbered 0, 1, 2 and so on in list order.
            int nStuCount = 0;
            // Invoke blocks the callback thread until the whole grid is rebuilt on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Starts over with one gap row and one card row. Cards only ever go in the odd
                // rows.
                ViewGrid.RowDefinitions.Clear();
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                int row = 1;
                int col = 0;
                // Counts entries with status "0" for the progress counters.
                int nProgress = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    //其实头像图片的id就是userid
                    var model = new PaperPenModel();
                    model.Index = nStuCount;

                    model.Uid = list[i].uid;
                    model.Nicename = list[i].nicename;
                    // IsChecked is a string; ControlMouseDown reads it with Convert.ToBoolean.
                    model.IsChecked = "false";

                    if (!drawitem.m_stuModel.ContainsKey(model.Uid))
                    {
                        drawitem.m_stuModel.Add(model.Uid, model);
                    }
                    else
                    {
                        drawitem.m_stuModel[model.Uid] = model;
                    }
                    // Every model gets the duration of the whole response.
                    drawitem.m_stuModel[model.Uid].Duration = ret.data.duration;

                    if (list[i].status == "0")
                    {
                        nProgress++;
                        if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                            model.Statu_type = PENSTATU_TYPE.Pulled;
                        else
                            model.Statu_type = PENSTATU_TYPE.Corrected;
                        // Queued from inside Invoke, so it runs only after the loop ends. The
                        // lambda captures nProgress itself, so with three done entries every
                        // queued update writes 3.
                        Dispatcher.InvokeAsync(() =>
                        {
                            correctNum.Text = nProgress.ToString();
                            Num.Text = nProgress.ToString();
                        });
                    }
                    else if (list[i].status == "2")
                    {
                        if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                            model.Statu_type = PENSTATU_TYPE.Pulling;
                        else
                            model.Statu_type = PENSTATU_TYPE.Correcting;
                        // For Biz "336" in status 3, an in-progress entry counts as already
                        // collected.
                        if(int.Parse(DataPackage.Status) == 3)
                        {
                            if(DataPackage.Biz == "336")
                                model.Statu_type = PENSTATU_TYPE.Pulled;
                        }
                    }
                    else
                    {
                        // Any other entry status: in package status 3, only "336" or "ans"
                        // packages mark it NoAnswer, and other packages keep the model's initial
                        // state.
                        if(int.Parse(DataPackage.Status) == 3)
                        {
                            if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                            {
                                model.Statu_type = PENSTATU_TYPE.NoAnswer;
                            }
                        }else if(int.Parse(DataPackage.Status) == 2)
                        {
                            if(DataPackage.Biz == "336" || DataPackage.Type == "ans")
                                model.Statu_type = PENSTATU_TYPE.Pulling;
                            else
                                model.Statu_type = PENSTATU_TYPE.Correcting;
                        }
                    }

                    var uc_cardDraw = new AnswerDrawControl();
                    // The card receives the package before it is placed.
                    uc_cardDraw.GetDataPack(DataPackage);
                    ViewGrid.Children.Add(uc_cardDraw);
                    Grid.SetRow(uc_cardDraw, row);
                    Grid.SetColumn(uc_cardDraw, col);
                    // answerDic maps uid to card, and m_modelControl maps display position to
                    // card. Both are overwritten on a rebuild rather than cleared first.
                    if (!drawitem.answerDic.ContainsKey(list[i].uid))
                    {
                        drawitem.answerDic.Add(list[i].uid, uc_cardDraw);
                    }
                    else
                        drawitem.answerDic[list[i].uid] = uc_cardDraw;
                    if (!drawitem.m_modelControl.ContainsKey(nStuCount))
                    {
                        drawitem.m_modelControl.Add(nStuCount, uc_cardDraw);
                    }
                    else
                    {
                        drawitem.m_modelControl[nStuCount] = uc_cardDraw;
                    }
                    nStuCount++;
                    uc_cardDraw.DataContext = model;
                    // Click, hover and leave handlers drive selection, the trail popups and the
                    // border highlight.
                    uc_cardDraw.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                    uc_cardDraw.MouseMove += new MouseEventHandler(ControlMouseMove);
                    uc_cardDraw.MouseLeave += new MouseEventHandler(ControlMouseLeave);
                    uc_cardDraw.SubmitState.Visibility = Visibility.Visible;
                    uc_cardDraw.TakeTime.Visibility = Visibility.Collapsed;
                    uc_cardDraw.Rec.Visibility = Visibility.Collapsed;
                    ModifyBg(uc_cardDraw);
                    // A grey page shows until DrawByPoints loads the handwriting and turns it
                    // white.
                    uc_cardDraw.A4Border.Background = new SolidColorBrush(Color.FromRgb(234, 236, 240));
                    DrawByPoints(list[i].uid, uc_cardDraw, int.Parse(DataPackage.Status));
                    if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2) 
                    {
                        // Cards fill column 0 and then column 2 (column 1 is the gap), so
                        // nStuCount is even here. A gap row and a card row are added after every
                        // second card. With 5 cards the cards sit in rows 1, 3 and 5, and there
                        // are 6 row definitions.
                        if(nStuCount % 2 == 0)
                        {
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                        }                      
                        col = 0;
                        row += 2;
                    }
                    else
                        col+= 2;
                }

                // Integer division gives one line per pair of cards plus two spare lines. With 5
                // cards and dOneLineHeight of about 124.9 (1920x1080 screen), the height is (2 +
                // 2) × 124.9 ≈ 499.6.
                double actualHei = (nStuCount / 2 + 2) * dOneLineHeight;
                ViewCanvas.Height = actualHei;
                ViewGrid.Height = actualHei;
                if(int.Parse(DataPackage.Status) == 2)
                {
                    // Waits in steps of nTimeout (500 ms) until the point list has loaded, which
                    // may answer after this score response, and then enables gettimer.
                    Task t = new Task(()=> 
                    {
                        do
                        {
                            System.Threading.Thread.Sleep(nTimeout);
                        } while (!drawitem.isLoadPointList);
                        gettimer.Enabled = true;
                    });
                    t.Start();
                }
                else
                {
                    // Same wait as above for the non-2 case, starting correcttimer instead of
                    // gettimer.
                    Task t = new Task(() =>
                    {
                        do
                        {
                            System.Threading.Thread.Sleep(nTimeout);
                        } while (!drawitem.isLoadPointList);
                        correcttimer.Enabled = true;
                    });
                    t.Start();
                }
               
               
            }));
        }

        

        private void InitTimerCmj()
        {
            timerCmj.Enabled = true;
            // 41 ms gives about 24 drains per second.
            timerCmj.Interval = 41;
            timerCmj.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);
        }

        /// <summary>
        /// Runs every 41 ms and drains the whole queue on the UI thread. Pen points are drawn only
        /// when a recognizer object is registered for AnsID:uid. Packs from the card or this
        /// control go to the recognition queue.
        /// </summary>
        private void timersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick only queues the drain, so all card and queue work happens on the UI
            // thread. Ticks that pile up queue extra drains, and those find the queue already
            // empty.
            this.Dispatcher.InvokeAsync(() =>
            {
                // The per-AnsID point queue may not exist yet; in that case the tick does nothing.
                var com = PackPointTool.GetPacklistQueue(DataPackage.AnsID);
                if (com != null)
                {
                    // Drains until empty, so points enqueued during the pass are drawn in the same
                    // pass.
                    while (!com.IsEmpty)
                    {
                        CmdMessagePack msg;
                        com.TryDequeue(out msg);
                        if (msg != null)
                        {
                            var fromclass = msg.FromClass;
                            if (fromclass == typeof(RbControlManager))
                            {
                                // For pen-manager packs, msg carries the RobotPoint and id carries
                                // the student uid.
                                RobotPoint point = msg.msg as RobotPoint;
                                string uid = msg.id;

                                if (msg.FromClass == typeof(RbControlManager))
                                {
                                    if (drawitem.answerDic.ContainsKey(uid))
                                    {
                                        AnswerDrawControl c = drawitem.answerDic[uid];
                                        PaperPenModel model = c.DataContext as PaperPenModel;
                                        // This continue skips to the next queued message.
                                        if (model == null)
                                            continue;
                                        // The key has the form AnsID:uid, the same form OnSubmit
                                        // uses when it releases the object.
                                        if (RegObjTool.GetRegObj(DataPackage.AnsID + ":" + model.Uid) != null)
                                        {
                                            c.OnUpdatePoint(uid, point);
                                        }
                                    }
                                }
                            }
                            else if (fromclass == typeof(AnswerDrawControl) || fromclass == typeof(StuAnswerControl))
                            {
                                // Handed to SendPoint2RegTool under this AnsID.
                                // timersSubmit_Elapsed reads that tool's queue for the same AnsID.
                                SendPoint2RegTool.Enqueue(DataPackage.AnsID, msg);
                            }
                        }
                    }
                }
            });

        }
        /// <summary>
        /// Redraws the selected student's page only while the item is in state 0 and the selected
        /// uid is known.
        /// </summary>
        public void ShowStudentAns(double zoom = 100)
        {
            if (drawitem.isCorrect == 0)
            {
                if (drawitem.m_stuModel != null && drawitem.m_stuModel.ContainsKey(strSelStuId))
                {
                    // Goes through the index overload, which also updates the highlight and the
                    // bar buttons.
                    ShowStudentAns(drawitem.m_stuModel[strSelStuId].Index, zoom);
                }
            }
        }
        /// <summary>
        /// Maps the failed request type to its message and stops the timer that would keep polling.
        /// Errors are shown only in the statuses listed for each type.
        /// </summary>
        private void OnShowNetError(CmdMessagePack pack)
        {
            // Score and online-status requests share this branch. Type "ans" and Biz "336" still
            // pick different messages and polls to stop.
            if (pack.FromClass == typeof(ProtocolGetExaming)
                || pack.FromClass == typeof(ProtocolExeScore))//获取状态失败包括，获取在线学习状态、开始批阅
            {
                if (DataPackage.Status == "2" || DataPackage.Status == "3")
                {
                    // This handler already runs on the UI thread through InvokeAsync, so Invoke
                    // here runs inline.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (DataPackage.Type == "ans")
                        {
                            neterrorTip.Text = "收取失败，请检查网络后";
                            gettimer.Stop();
                        }
                        else if (DataPackage.Biz == "336")
                        {
                            if (bFinishGet)
                            {
                                neterrorTip.Text = "批阅失败，请检查网络后";
                                correcttimer.Stop();
                                correctFinishCanvas.Visibility = Visibility.Hidden;
                                writeingCorrect.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                neterrorTip.Text = "收取失败，请检查网络后";
                                gettimer.Stop();
                            }
                        }
                        else
                        {
                            neterrorTip.Text = "批阅失败，请检查网络后";
                            correcttimer.Stop();
                        }

                        // Showing netErrorCanvas is what arms TryAgainMouseDown, which acts only
                        // while that canvas is visible.
                        correctCanvas.Visibility = Visibility.Hidden;
                        netErrorCanvas.Visibility = Visibility.Visible;
                    }));
                }
            }
            else if (pack.FromClass == typeof(ProtocolStuscore))//获取作答笔迹
            {
                // Handwriting errors show only when no star popup is open.
                if ((DataPackage.Status == "2" && bLastException) || (DataPackage.Status == "4"))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (judgeview.Visibility == Visibility.Hidden)
                        {
                            correctFinishCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Hidden;
                            netErrorCanvas.Visibility = Visibility.Visible;
                            neterrorTip.Text = "作答笔迹获取失败，请检查网络后";
                        }


                    }));
                }
            }
            else if (pack.FromClass == typeof(ProtocolGetPointData))
            {
                // Point-list and submit failures show the error only in statuses 2 and 3, and they
                // stop no poll.
                if (DataPackage.Status == "2" || DataPackage.Status == "3")
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        neterrorTip.Text = "学生轨迹列表获取失败，请检查网络后";
                        if (DataPackage.Biz == "336")
                        {
                            if (bFinishGet)
                            {
                                correctFinishCanvas.Visibility = Visibility.Hidden;
                                writeingCorrect.Visibility = Visibility.Hidden;
                            }
                        }
                        correctCanvas.Visibility = Visibility.Hidden;
                        netErrorCanvas.Visibility = Visibility.Visible;
                    }));
                }
            }
            else if (pack.FromClass == typeof(ProtocolPenAnsSubmit))
            {
                if (DataPackage.Status == "2" || DataPackage.Status == "3")
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        neterrorTip.Text = "学生提交答案失败，请检查网络后";
                        if (DataPackage.Biz == "336")
                        {
                            if (bFinishGet)
                            {
                                correctFinishCanvas.Visibility = Visibility.Hidden;
                                writeingCorrect.Visibility = Visibility.Hidden;
                            }
                        }
                        correctCanvas.Visibility = Visibility.Hidden;
                        netErrorCanvas.Visibility = Visibility.Visible;


                    }));
                }
            }
        }

        /// <summary>
        /// Queued requests are replayed first and then the list is cleared. Clearing first would
        /// leave ExecuteRequest with nothing to send. Status 2 resumes gettimer and status 3
        /// resumes correcttimer.
        /// </summary>
        private void TryAgainMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click while no error is shown does nothing.
            if (netErrorCanvas.Visibility == Visibility.Visible)
            {
                if (DataPackage.Status == "2" || DataPackage.Status == "3")
                {
                    // Runs inline on the UI thread, like the error handler.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        netErrorCanvas.Visibility = Visibility.Hidden;
                        ExecuteRequest(DataPackage.AnsID);
                        PaperPenTool.ClearRequestList(DataPackage.AnsID);
                        if (int.Parse(DataPackage.Status) == 2)
                        {
                            gettimer.Start();
                        }
                        else
                            correcttimer.Start();

                        // Restores the canvases that OnShowNetError hid, using the same Type, Biz
                        // and bFinishGet tests.
                        if (DataPackage.Type == "ans")
                            correctCanvas.Visibility = Visibility.Visible;
                        else if (DataPackage.Biz == "336")
                        {
                            if (bFinishGet)
                            {
                                correctFinishCanvas.Visibility = Visibility.Visible;
                                writeingCorrect.Visibility = Visibility.Visible;
                            }
                            else
                                correctCanvas.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            correctCanvas.Visibility = Visibility.Visible;
                        }

                    }));
                }
                else if (DataPackage.Status == "4")
                {
                    // In status 4 no poll is restarted. Only the finished view returns, and the
                    // queued requests are resent.
                    netErrorCanvas.Visibility = Visibility.Hidden;
                    correctFinishCanvas.Visibility = Visibility.Visible;

                    ExecuteRequest(DataPackage.AnsID);
                    PaperPenTool.ClearRequestList(DataPackage.AnsID);
                }
            }
        }

        /// <summary>
        /// Fires every 3 s while collecting. If nobody submitted, the package goes straight to
        /// status 4 and shows the empty result. Otherwise the card view is refreshed only when at
        /// least one entry has status "0" or "2".
        /// </summary>
        private void OnGet(object sender, System.Timers.ElapsedEventArgs e)
        {
            // isCorrect 2 means collection is running, as set by Stop or ContinueCorrect. With
            // nobody in submitList there is nothing to collect, so the package finishes here.
            if (drawitem.isCorrect == 2 && drawitem.submitList.Count == 0)
            {
                gettimer.Enabled = false;
                timerCmj.Enabled = false;
                drawitem.isCorrect = 0;
                DataPackage.Status = "4";
                // The course state is updated before the score arrives. The empty result is drawn
                // at once without waiting for that response.
                App.UpdateCourseState(DataPackage.Key, 4);

                // This response is only stored globally for later pages.
                ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
                t.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        var r = ret as RetExamScore;
                        m_examScore = r;
                        var md = new PaperPenMetaData(r);
                        GlobalPaperPenData.SetData(DataPackage.ID, md);
                    }
                });
                NoStu_ShowCorrectResult();
            }
            else
            {
                var md = GlobalPaperPenData.GetData(DataPackage.ID);
                var t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
                t.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        var r = ret as RetExamScore;
                        m_examScore = r;
                        var mdTemp = new PaperPenMetaData(r);
                        // Only "ans" packages store this response in the global data.
                        if (DataPackage.Type == "ans")
                            GlobalPaperPenData.SetData(DataPackage.ID, mdTemp);

                        this.Dispatcher.InvokeAsync(() =>
                        {
                            int nUploadCount = 0;
                            // Entries with status "0" or "2" count as uploaded. When there are
                            // none, the cards stay as they are until the next tick.
                            foreach (var tt in r.data.list)
                            {
                                if (tt.status == "0" || tt.status == "2")
                                    nUploadCount++;
                            }
                            if (nUploadCount > 0)
                            {
                                // UpdateStarFinalSource compares the uploaded count with
                                // submitList and ends collection once it catches up.
                                UpdateStarFinalSource(ref mdTemp);
                            }

                        });
                    }
                });
            }
        }

        /// <summary>
        /// A "stop" id must be "AnsID:uid". Duration ignores TimeSpan.Days: 1 h 2 min 5 s gives
        /// (1×60 + 2)×60 + 5 = 3725 s. Students already in submitList are skipped, so each student
        /// is stamped once.
        /// </summary>
        private void OnUpdateAnswerTime(CmdMessagePack pack)
        {
            // pack.msg holds the command text: "stop" for one student or "allstop" for the whole
            // question.
            var msg = pack.msg.ToString();
            if (msg == "stop")
            {
                var arr = pack.id.Split(new char[] { ':' });
                if (arr.Length != 2) return;
                if (arr[0] != DataPackage.AnsID) return;
                var uid = arr[1];

                // A student is stamped only if it has a card and has not already been counted as
                // submitted.
                if (drawitem.answerDic.ContainsKey(uid) && !drawitem.submitList.Contains(uid))
                {
                    var d = DateTime.Now - drawitem.startTime;
                    // Tells the card that this student stopped, passing the AnsID part of the id.
                    drawitem.answerDic[uid].SendPoint(arr[0], "stop");
                    int duration = (d.Hours * 60 + d.Minutes) * 60 + d.Seconds;
                    string ts = Tool.ParseSecondToTimeString(duration);
                    // Assumes a model exists for every uid that has a card; the grid builders fill
                    // both together.
                    var md = drawitem.m_stuModel[uid];
                    md.Duration = duration.ToString();
                    md.ShowDuration = ts;
                    md.Statu_type = PENSTATU_TYPE.Submited;
                    var ct = drawitem.answerDic[uid];
                    ct.DataContext = md;
                    // The card redraws its submitted state from the new model.
                    ct.UpdateSubmit("");
                    ModifyBg(ct);
                    drawitem.submitList.Add(uid);
                    drawitem.unsubmitList.Remove(uid);
                    // The submitting student's card is moved to the front of the grid.
                    UpdateControlSort(uid);
                }
            }
            else if (msg == "allstop")
            {
                // For "allstop", pack.id is the bare AnsID, not AnsID:uid.
                if (pack.id == DataPackage.AnsID)
                {
                    // Stops the answering clock, so the time shown stays at its last value.
                    timer.Enabled = false;

                    Dispatcher.InvokeAsync(() =>
                    {
                        texting.Visibility = Visibility.Collapsed;
                        textFinish.Visibility = Visibility.Visible;
                        // Collapses the wide page if it is open.
                        Switch2MinWin();
                    });
                    // The loop walks by index over a count taken beforehand, so students are not
                    // removed during the loop. The list is cleared after the loop instead.
                    int count = drawitem.unsubmitList.Count;
                    logHelper.Info(GetType(), "提交前，未提交列表有：" + drawitem.unsubmitList.Count + "人，列表如：" + drawitem.unsubmitList.ToString());
                    for (int k = 0; k < count; k++)
                    {
                        var uid = drawitem.unsubmitList[k];
                        if (drawitem.answerDic.ContainsKey(uid) && !drawitem.submitList.Contains(uid))
                        {
                            var d = DateTime.Now - drawitem.startTime;
                            // Each remaining student's card gets the allstop command with the
                            // question id.
                            drawitem.answerDic[uid].SendPoint(pack.id, "allstop");
                            int duration = (d.Hours * 60 + d.Minutes) * 60 + d.Seconds;
                            string ts = Tool.ParseSecondToTimeString(duration);
                            var md = drawitem.m_stuModel[uid];
                            md.Duration = duration.ToString();
                            md.ShowDuration = ts;
                            md.Statu_type = PENSTATU_TYPE.Submited;
                            var ct = drawitem.answerDic[uid];
                            ct.DataContext = md;
                            ct.UpdateSubmit("");
                            ModifyBg(ct);
                            drawitem.submitList.Add(uid);
                        }
                    }
                    logHelper.Info(GetType(), "提交后，提交列表有：" + drawitem.submitList.Count + "人，列表如：" + drawitem.submitList.ToString());

                    drawitem.unsubmitList.Clear();
                    // Stop acts only if the package is already in status 2 by this point.
                    Stop();
                }
            }
        }
        /// <summary>
        /// Assumes every uid in allstuList has a model.
        /// </summary>
        private void UpdateModelState(string statu)
        {
            // Walks every student that got a card during answering, that is, every status "1"
            // entry.
            int nCount = drawitem.allstuList.Count;

            for (int k = 0; k < nCount; k++)
            {
                string uid = drawitem.allstuList[k];
                if (uid != null)
                {
                    // Writes the status text, which is the grading text when Stop calls this.
                    drawitem.m_stuModel[uid].Status = statu;
                }
                if (drawitem.m_stuModel.ContainsKey(uid))
                {
                    if (drawitem.m_modelControl.ContainsKey(drawitem.m_stuModel[uid].Index))
                    {
                        // Refreshes the card at the model's position so it shows the new state.
                        drawitem.m_modelControl[drawitem.m_stuModel[uid].Index].UpdateUnSubmit("");
                    }

                }
            }
        }
        /// <summary>
        /// The card at position nIndex is moved to the front and every card is renumbered. This
        /// relies on ViewGrid.Children order matching each model's Index. Example: cards A, B, C, D
        /// with C submitting gives C, A, B, D with Index 0 to 3. C goes to row 1 column 0 and B to
        /// row 3 column 0. Row definitions are left as they are because the card count does not
        /// change.
        /// </summary>
        private void UpdateControlSort(string strUid)
        {
            if (!drawitem.m_stuModel.ContainsKey(strUid)) return;
            int nIndex = drawitem.m_stuModel[strUid].Index;
            // This early return also keeps the card order unchanged for the first card.
            if (nIndex == 0) return;//如果是首个则无需修改
            // Children order is the display order. Removing the card and inserting it at 0 shifts
            // every card before nIndex down by one.
            AnswerDrawControl c = ViewGrid.Children[nIndex] as AnswerDrawControl;
            ViewGrid.Children.RemoveAt(nIndex);
            ViewGrid.Children.Insert(0, c);
            int row = 1;
            int col = 0;
            int nNewIndex = 0;

            // The foreach casts every child to AnswerDrawControl, so the grid must hold only
            // cards.
            foreach (AnswerDrawControl con in ViewGrid.Children)
            {
                Grid.SetRow(con, row);
                Grid.SetColumn(con, col);
                var model = con.DataContext as PaperPenModel;
                model.Index = nNewIndex;
                con.DataContext = model;
                // Only existing keys are overwritten, so m_modelControl stays keyed by display
                // position.
                if (drawitem.m_modelControl.ContainsKey(model.Index))
                    drawitem.m_modelControl[model.Index] = con;
                nNewIndex++;
                // Uses the same wrap rule as the grid builders.
                if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2)
                {
                    col = 0;
                    row += 2;
                }
                else
                    col += 2;
            }
        }
        /// <summary>
        /// With no cards yet, CorrectStuControl builds them. Otherwise every card switches to
        /// collecting or grading, and gettimer starts after 4 s. gettimer is started in both
        /// branches.
        /// </summary>
        private void Stop()
        {
            if (DataPackage.Status == "2")
            {
                // Tells the pen manager that answering has stopped for this question.
                manaInstance.StopAnswer(DataPackage.AnsID);
                drawitem.isCorrect = 2;
                DataPackage.Status = "2";
                App.UpdateCourseState(DataPackage.Key, 2);
                // Shows compare for "336" and "ans" packages with more than one student.
                ShowCompare();
                // No cards means answering ended before the student list was built.
                if (!(ViewGrid.Children.Count > 0))
                {
                    // Attaches the poll handlers first; CorrectStuControl then enables the poll
                    // that fits the package.
                    InitTimer();
                    CorrectStuControl();
                }
                else
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                        {
                            continueCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Visible;
                            correctTip.Text = "收取中";
                            correctNum.Text = "0";
                            correctTotalNum.Text = nTotalCount.ToString();
                            // Every card switches to the collecting state and redraws.
                            foreach (var o in ViewGrid.Children)
                            {
                                var con = o as AnswerDrawControl;
                                var data = con.DataContext as PaperPenModel;
                                data.Statu_type = PENSTATU_TYPE.Pulling;
                                con.DataContext = data;
                                con.UpdateUnSubmit("");
                            }
                        }
                        else
                        {
                            continueCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Visible;
                            correctTip.Text = "批阅中";
                            correctNum.Text = "0";
                            correctTotalNum.Text = nTotalCount.ToString();

                            Num.Text = "0";
                            TotalNum.Text = nTotalCount.ToString();
                            // Packages that grade write the grading text into each student's model
                            // instead.
                            UpdateModelState("批阅中");
                        }

                        
                        // The 4 s wait runs on a worker. gettimer must already carry OnGet from an
                        // earlier InitTimer call, as Init's status 1 path provides.
                        System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() =>
                        {
                            System.Threading.Thread.Sleep(4000);
                            gettimer.Enabled = true;
                        });
                        t.Start();
                    });
                    
                }
            }
        }
        /// <summary>
        /// Builds the collecting or grading cards when answering ends before any card exists. It
        /// shares nLoopCount with InitStuControl, and a failed fetch retries itself.
        /// </summary>
        private void CorrectStuControl()
        {
            // Existing models mean the cards were built already.
            if (drawitem.m_stuModel.Count > 0) return;
            // Same limit as GotStudentAns. Requests go out at counts 0, 1 and 2, and the call that
            // finds 3 resets it and gives up.
            if(nLoopCount == 3)
            {
                nLoopCount = 0;
                return;
            }
            // Shows the progress canvas before the request goes out.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                {
                    continueCanvas.Visibility = Visibility.Hidden;
                    correctCanvas.Visibility = Visibility.Visible;
                    correctTip.Text = "收取中";
                }
                else
                {
                    continueCanvas.Visibility = Visibility.Hidden;
                    correctCanvas.Visibility = Visibility.Visible;
                    correctTip.Text = "批阅中";
                }
            }));
            // Without a StatusID nothing is fetched, and the grid stays empty.
            if (DataPackage.StatusID != null && DataPackage.StatusID != "")
            {
                var ge = new ProtocolGetExaming(DataPackage.StatusID);
                ge.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        nLoopCount = 0;
                        // Builds the grid synchronously from the callback thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            int row = 1;
                            int col = 0;
                            // Heights start at the panel height and are replaced once the cards
                            // are counted.
                            ViewCanvas.Height = noSubmitpanel.Height;
                            ViewGrid.Height = noSubmitpanel.Height;
                            ViewGrid.Children.Clear();
                            ViewGrid.RowDefinitions.Clear();
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                            var r = ret as RetExaming;
                            var list = r.data.list;
                            int num = 0;
                            // nTotalCount counts the whole list, but cards are made only for
                            // status "1" entries.
                            nTotalCount = list.Count;
                            for (int k = 0; k < list.Count; k++)
                            {
                                if (list[k].status == "1")
                                {
                                    if (!drawitem.allstuList.Contains(list[k].uid))
                                        drawitem.allstuList.Add(list[k].uid);
                                    var model = new PaperPenModel();
                                    model.Index = num;
                                    model.Uid = list[k].uid;
                                    model.Nicename = list[k].nicename;
                                    if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                                    {
                                        model.Statu_type = PENSTATU_TYPE.Pulling;
                                    }
                                    else
                                    {
                                        model.Statu_type = PENSTATU_TYPE.Correcting;
                                    }

                                    if (!drawitem.m_stuModel.ContainsKey(model.Uid))
                                    {
                                        drawitem.m_stuModel.Add(model.Uid, model);
                                    }
                                    else
                                    {
                                        drawitem.m_stuModel[model.Uid] = model;
                                    }
                                    var uc_cardDraw = new AnswerDrawControl();
                                    uc_cardDraw.GetDataPack(DataPackage);
                                    ViewGrid.Children.Add(uc_cardDraw);
                                    Grid.SetRow(uc_cardDraw, row);
                                    Grid.SetColumn(uc_cardDraw, col);
                                    if (!drawitem.answerDic.ContainsKey(list[k].uid))
                                    {
                                        drawitem.answerDic.Add(list[k].uid, uc_cardDraw);
                                    }
                                    else
                                        drawitem.answerDic[list[k].uid] = uc_cardDraw;
                                    if (!drawitem.m_modelControl.ContainsKey(num))
                                    {
                                        drawitem.m_modelControl.Add(num, uc_cardDraw);
                                    }
                                    else
                                    {
                                        drawitem.m_modelControl[num] = uc_cardDraw;
                                    }
                                    num++;
                                    uc_cardDraw.DataContext = model;
                                    uc_cardDraw.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                                    uc_cardDraw.MouseMove += new MouseEventHandler(ControlMouseMove);
                                    uc_cardDraw.MouseLeave += new MouseEventHandler(ControlMouseLeave);
                                    uc_cardDraw.SubmitState.Visibility = Visibility.Visible;
                                    uc_cardDraw.TakeTime.Visibility = Visibility.Collapsed;
                                    uc_cardDraw.Rec.Visibility = Visibility.Collapsed;

                                    if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2)
                                    {
                                        if (num % 2 == 0)
                                        {
                                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                                        }
                                        col = 0;
                                        row += 2;
                                    }
                                    else
                                        col += 2;
                                }
                            }
                            // With 7 cards this is (3 + 2) lines, about 5 × 124.9 ≈ 624.5 on a
                            // 1920x1080 screen.
                            double aterHei = (num / 2 + 2) * dOneLineHeight;
                            ViewCanvas.Height = aterHei;
                            ViewGrid.Height = aterHei;

                            // Queued from inside Invoke, so the counters and the poll start after
                            // the grid is built.
                            Dispatcher.InvokeAsync(() =>
                            {
                                if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                                {
                                    correctNum.Text = "0";
                                    correctTotalNum.Text = nTotalCount.ToString();
                                    correctTotalNum.Text = nTotalCount.ToString();
                                    // Collection packages poll with gettimer; the else branch
                                    // polls grading with correcttimer.
                                    gettimer.Enabled = true;
                                }
                                else
                                {
                                    correctNum.Text = "0";
                                    correctTotalNum.Text = nTotalCount.ToString();

                                    Num.Text = "0";
                                    TotalNum.Text = nTotalCount.ToString();
                                    correcttimer.Enabled = true;
                                }
                            });
                        }));
                    }
                    else
                    {
                        nLoopCount++;
                        CorrectStuControl();
                    }
                });
            }
        }

        /// <summary>
        /// Dequeues one recognition result every nTimeout (500 ms); ExpandTime can change this
        /// interval.
        /// </summary>
        private void InitSubmitTimer()
        {
            timerSubmit.Enabled = true;
            timerSubmit.Interval = nTimeout;
            timerSubmit.Elapsed += new ElapsedEventHandler(timersSubmit_Elapsed);
        }

        /// <summary>
        /// Runs on a timer thread. Any exception, including from int.Parse on Status, is logged so
        /// the timer keeps firing. At most one message is taken per tick, and only in status 2 or
        /// 3.
        /// </summary>
        private void timersSubmit_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var com = SendPoint2RegTool.GetRegQueue(DataPackage.AnsID);
                // The status checks run only when a message is waiting, because && stops at the
                // first false test.
                if (com != null && !com.IsEmpty && int.Parse(DataPackage.Status) >= 2 && int.Parse(DataPackage.Status) != 4)
                {
                    CmdMessagePack msg = null;
                    com.TryDequeue(out msg);
                    if (msg != null)
                    {
                        // OnSubmit queues its work to the UI thread, so this tick returns quickly.
                        OnSubmit(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                logHelper.Error(this.GetType(), "识别结果异常" + ex.Message);
            }
        }
        /// <summary>
        /// The first successful preview response, reused for every later submission.
        /// </summary>
        object _previewRet = null;
        /// <summary>
        /// The recognizer object for AnsID:uid is released on both paths below. With no note key,
        /// the student is taken out of submitList instead of being submitted. The first entry
        /// containing the uid is removed, because the match is by substring.
        /// </summary>
        private void OnSubmit(CmdMessagePack pack)
        {
            // The result is handled on the UI thread, where drawitem is read and changed.
            this.Dispatcher.InvokeAsync(() =>
            {
                var r = pack.msg as RegResult;
                var submit = r.ObjPoints;
                // This check also catches a result that carries no point lists.
                if (submit == null || submit.Count < 1)
                {
                    logHelper.Info(GetType(), "SendRegResult_null111" +pack.id);
                    return;
                }
                string classid = r.AnsId;
                string stuid = r.StuId;
                string regkey = classid + ":" + stuid;
                // Results for another question are logged and dropped.
                if (!classid.Equals(this.DataPackage.AnsID))
                {
                    logHelper.Info(GetType(), "OnSendPoints 进来了_出错了_1.1：" + classid + "," + DataPackage.AnsID);
                    
                    return;
                }
                // strPoints stays empty unless the last element is a List<RobotPoint> whose trail
                // encodes to a non-empty string. An empty point list is rejected above and is
                // logged.
                string strPoints = "";
                var lpr = submit[submit.Count - 1] as List<RobotPoint>;
                if (lpr != null)
                {
                    // The encoded trail is only tested for emptiness. The string that is submitted
                    // comes from the whole list on the next line.
                    string str = pRobot.getTrailsBase64(lpr);
                    if (!String.IsNullOrEmpty(str))
                        strPoints = Tool.ConvertRobotPointToSting(ref submit);
                }          
                // The note key is looked up by the same AnsID:uid key.
                string strNotekey = RegObjTool.GetNoteKey(regkey);
                if (string.IsNullOrEmpty(strNotekey))
                {
                    logHelper.Info(GetType(), regkey + "Note_Key为空");
                    RegObjTool.Work2Free(RegObjTool.GetRegObj(regkey));
                    var item = drawitem.submitList.Find(g => g.Contains(stuid));
                    drawitem.submitList.Remove(item);
                    return;
                }
                RegObjTool.Work2Free(RegObjTool.GetRegObj(regkey));
                // A student with no model has its recognizer released but is not submitted.
                if (!drawitem.m_stuModel.ContainsKey(stuid)) return;
                // The preview is fetched once per control and cached in _previewRet. Later
                // submissions reuse it on a worker task. A failed preview is queued together with
                // the pack, so ExecuteRequest can resend the recognition result.
                if (_previewRet == null)
                {
                    // The preview is keyed by the package Key, not by the AnsID.
                    ProtocolPreview p = new ProtocolPreview(DataPackage.Key);
                    p.SendAsync((int s0, int i0, object ret0) =>
                    {
                        if (s0 == 0 && i0 == 0)
                        {
                            logHelper.Info(GetType(), "Preview访问成功");
                            _previewRet = ret0;
                            // On this path DoSubmit runs on the preview callback thread.
                            DoSubmit(ret0, classid, stuid, strPoints, strNotekey);
                        }
                        else
                        {
                            PaperPenTool.AddRequestList(classid, p, pack);
                        }
                    });
                }
                else
                {
                    // Later submissions skip the request and run on a new task.
                    Action action = () => DoSubmit(_previewRet, classid, stuid, strPoints, strNotekey);
                    var task = new Task(action);
                    task.Start();
                }
            });
           
        }
        /// <summary>
        /// The preview result type is matched exactly with GetType(), so subclasses do not match.
        /// Only the listed biz and types values are submitted. Any other combination sends nothing.
        /// Failed submissions are queued for TryAgain.
        /// </summary>
        private void DoSubmit(object ret0, string classid, string stuid, string strPoints, string strNotekey)
        {
            // Each branch below sends the same submit request. The preview's type and its biz or
            // types field decide only whether the request is sent.
            if (ret0.GetType() == typeof(ProtocolPreview.RetPreviewArtical))
            {
                var r = ret0 as ProtocolPreview.RetPreviewArtical;
                /**课文学习2 */
                var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                su.SendAsync((int ss, int ii, object ret1) =>
                {
                    if (ss != 0 || ii != 0)
                    {
                        // A failed submit queues the same request object; ExecuteRequest resends
                        // it and queues it again if it fails.
                        PaperPenTool.AddRequestList(classid, su, null);
                    }
                    else
                    {
                        logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                    }
                });
            }
            else if (ret0.GetType() == typeof(ProtocolPreview.RetPreviewWordsListenWrite))
            {
                var r = ret0 as ProtocolPreview.RetPreviewWordsListenWrite;
                // For this preview type, only this biz value submits.
                if (r.data.biz == "030")
                {
                    /**听写 */
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });
                }
            }
            else if (ret0.GetType() == typeof(ProtocolPreview.RetPreviewOther))
            {
                var r = ret0 as ProtocolPreview.RetPreviewOther;
                // types "1" or "3" submit here, and "6" or "2" submit in the next branch.
                if (r.data.types == "1" || r.data.types == "3")
                {
                    /**选择题 */
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });
                }
                /**连词成诗、听音连话*/
                else if (r.data.types == "6" || r.data.types == "2")
                {
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });
                }

            }
            else if (ret0.GetType() == typeof(ProtocolPreview.RetPreviewDIY))
            {
                var r = ret0 as ProtocolPreview.RetPreviewDIY;
                // biz "1" or "6" submit here, and "9" submits in the next branch.
                if (r.data.biz == "1" || r.data.biz == "6")
                {
                    /**选择 */
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });

                }
                else if (r.data.biz == "9")
                {
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });
                }
            }
            else if (ret0.GetType() == typeof(ProtocolPreview.RetPreviewDIY_ANS))
            {
                var r = ret0 as ProtocolPreview.RetPreviewDIY_ANS;
                // For this preview type, only biz "5" submits.
                if (r.data.biz == "5")//判断题
                {
                    var su = new ProtocolPenAnsSubmit(classid, strPoints, drawitem.m_stuModel[stuid].Duration, "js", stuid, strNotekey);
                    su.SendAsync((int ss, int ii, object ret1) =>
                    {
                        if (ss != 0 || ii != 0)
                        {
                            PaperPenTool.AddRequestList(classid, su, null);
                        }
                        else
                        {
                            logHelper.Info(GetType(), classid + "课程" + stuid + "-Submit访问成功");
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Replays the requests queued for this AnsID, handling each by its request type. One entry
        /// may match more than one of the checks below; each check is independent.
        /// </summary>
        public void ExecuteRequest(string AnsID)
        {
            // Nothing is replayed unless this question has a retry list.
            if (PaperPenTool.NetErrorOperateDic.ContainsKey(AnsID))
            {
                List<ContainInfo> containlist = PaperPenTool.NetErrorOperateDic[AnsID];
                // Walks the list as it stands. TryAgainMouseDown clears it right after this
                // returns.
                for (int i = 0; i < containlist.Count; i++)
                {
                    var points = containlist[i].requestbase as ProtocolPenPoints;
                    if (points != null)
                    {
                        // Pen-point uploads resend right away. count goes 0, 1, 2, 3 across
                        // failures, so there are at most four attempts in total. After the last
                        // failure the upload is not queued again.
                        var count = 0;
                        Action action = null;
                        action = new Action(() =>
                        {
                            points.SendAsync((int i1, int s1, object ret1) =>
                            {
                                if (i1 != 0 || s1 != 0)
                                {
                                    if (count <= 2)
                                    {
                                        count++;
                                        action();
                                    }
                                }
                            });
                        });
                        action();
                    }
                                       
                    // For a queued preview, the stored recognition result is sent again through
                    // manaInstance rather than resending the preview request.
                    var p = containlist[i].requestbase as ProtocolPreview;
                    // A preview entry carries the recognition pack whose submission could not go
                    // ahead.
                    if (p != null && containlist[i].pack != null)
                    {
                        var r = containlist[i].pack.msg as RegResult;
                        if (r != null)
                        {
                            var msgPack = r.MsgPack;
                            // The stored message pack goes back to the pen manager.
                            manaInstance.SendRegResult(msgPack);
                        }
                    }
                    var AnsSubmit = containlist[i].requestbase as ProtocolPenAnsSubmit;
                    if (AnsSubmit != null)
                    {
                        // A failed resubmit is queued again.
                        AnsSubmit.SendAsync((int i1, int s1, object ret1) =>
                        {
                            if (i1 != 0 || s1 != 0)
                            {
                                PaperPenTool.AddRequestList(DataPackage.AnsID, AnsSubmit, null);
                            }
                        });
                    }
                    var stuscore = containlist[i].requestbase as ProtocolStuscore;
                    if (stuscore != null)
                    {
                        stuscore.SendAsync((int s, int j, object ret1) =>
                        {
                            if (s == 0 && j == 0)
                            {
                                // The answer is drawn on the UI thread, as DrawByPoints does on a
                                // first load.
                                Dispatcher.InvokeAsync(() =>
                                {
                                    var r1 = ret1 as RetStuscore;
                                    string strPointData = r1.data.point_data;
                                    string uid = stuscore.userid;
                                    if (drawitem.answerDic.ContainsKey(uid))
                                    {
                                        var c = drawitem.answerDic[uid];
                                        if (c == null)
                                            return;
                                        if (HandwriteLoadDic.ContainsKey(uid))
                                        {
                                            // Marks the student as loaded, so compare mode may
                                            // offer its checkbox.
                                            HandwriteLoadDic[uid] = 0;
                                        }
                                        if (bClickCompare)
                                        {
                                            c.chkBtn.Checked -= Btn_Checked;
                                            c.chkBtn.Checked += Btn_Checked;
                                            c.chkBtn.Unchecked -= Btn_UnChecked;
                                            c.chkBtn.Unchecked += Btn_UnChecked;
                                            c.chkBtn.Visibility = Visibility.Visible;
                                        }

                                        c.A4Border.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                                        if (!string.IsNullOrEmpty(strPointData))
                                        {
                                            var point = Tool.ConvertStringToRobotPoint(ref strPointData);
                                            // An empty stroke list leaves the page white with
                                            // nothing drawn.
                                            if (point.Count < 1) return;
                                            List<RobotPoint> lpr = point[point.Count - 1] as List<RobotPoint>;
                                            if (lpr != null)
                                            {
                                                c.A4Border.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                                                c.DrawPoints(uid, lpr);
                                            }
                                            // When resuming an interrupted session in status 2,
                                            // the fetched strokes are queued again so they pass
                                            // through recognition and submission.
                                            if(bLastException  && int.Parse(DataPackage.Status) == 2)
                                            {
                                                RegResult b = new RegResult(DataPackage.AnsID, uid, point);
                                                CmdMessagePack msg = new CmdMessagePack(GetType(), null, "", b);
                                                PackPointTool.Enqueue(DataPackage.AnsID, msg);
                                            }

                                        }
                                    }
                                });
                            }
                            else
                            {
                                PaperPenTool.AddRequestList(DataPackage.AnsID, stuscore, null);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The 1 s clock handler is attached only while that timer is off. The 3 s grading and
        /// collection handlers are attached on every call. All three timers are left disabled, and
        /// other code enables them.
        /// </summary>
        private void InitTimer()
        {
            // The clock handler is attached only while the clock is off, and the assignment inside
            // keeps it off.
            if (!timer.Enabled)
            {
                timer.Enabled = false;
                timer.Interval = 1000;
                timer.Elapsed += new ElapsedEventHandler(UpdateSubmitStatus);
            }

            correcttimer.Enabled = false;
            correcttimer.Interval = 3000;
            // OnCorrect and OnGet are attached with their timers off. Later code sets Enabled to
            // start them.
            correcttimer.Elapsed += new ElapsedEventHandler(OnCorrect);

            gettimer.Enabled = false;
            gettimer.Interval = 3000;
            gettimer.Elapsed += new ElapsedEventHandler(OnGet);

        }
        private void OnCountDown(object sender, System.Timers.ElapsedEventArgs e)
        {
            // One step per tick; the timer stops at 0 or below.
            nCountDown--;
            Console.WriteLine("计时" + nCountDown);
            if (nCountDown <= 0)
            {
                countdownTimer.Stop();

            }
        }

        private void UpdateSubmitStatus(object sender, ElapsedEventArgs e)
        {
            // Calls the parameterless OnSubmit, which updates the clock; it is not the recognition
            // handler.
            OnSubmit();
        }

        /// <summary>
        /// The clock counts from drawitem.startTime: 1 h 5 min 9 s shows 3909 s. The total counts
        /// every listed student, submitted or not.
        /// </summary>
        private void OnSubmit()
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                var d = DateTime.Now - drawitem.startTime;
                // Days are dropped: an elapsed 25 h has Hours 1, so the clock shows 3600 s.
                textingTime.Text = Tool.ParseSecondToTimeString((d.Hours * 60 + d.Minutes) * 60 + d.Seconds);
                int nSubmitCount = drawitem.submitList.Count;
                // Shows submitted over total, for example 12/30.
                textingNumber.Text = nSubmitCount + "/" + nTotalCount;

            });
        }

        /// <summary>
        /// 没有学生在线则直接显示结果
        /// </summary>
        private void NoStu_ShowCorrectResult()
        {
            // Shows 0 submitted out of nTotalCount with a 0 s average. Packages that are neither
            // "ans" nor Biz "336" go to the distribution page. The others mark every card
            // NoAnswer.
            ShowResultCard("0", nTotalCount.ToString(), "0");
            if (DataPackage.Type != "ans" && DataPackage.Biz != "336")
            {
                logHelper.Info(GetType(), "无学生在线则直接显示分布图");
                // ShowColumnResult switches the parent to the distribution page and moves the
                // browsers there.
                ShowColumnResult();
            }
            else
            {
                Dispatcher.InvokeAsync(() =>
                {
                    netErrorCanvas.Visibility = Visibility.Hidden;
                    correctCanvas.Visibility = Visibility.Hidden;
                    finishTip.Text = "收取完成";
                    correctFinishCanvas.Visibility = Visibility.Visible;
                    if(DataPackage.Biz == "336")
                    {
                        
                        // Biz "336" also shows the score switch.
                        switchScore.Visibility = Visibility.Visible;
                    }
                    // Status is already 4 here, so this shows the finished canvas.
                    SetRightPageStatus(DataPackage.Type);
                    foreach (var obj in ViewGrid.Children)
                    {
                        var con = obj as AnswerDrawControl;
                        if (con != null)
                        {
                            var model = con.DataContext as PaperPenModel;
                            if (model != null)
                            {
                                model.Statu_type = PENSTATU_TYPE.NoAnswer;
                                ModifyBg(con);
                            }
                        }
                    }
                    ShowResultURL(DataPackage.AnsID);
                });
            }
        }
        /// <summary>
        /// Grading counterpart of OnGet, also every 3 s. If nobody submitted, it finishes at once;
        /// otherwise each tick passes the latest scores to UpdateCorrectSource.
        /// </summary>
        private void OnCorrect(object sender, ElapsedEventArgs e)
        {
            // The same shortcut as in OnGet, for grading.
            if (drawitem.isCorrect == 2 && drawitem.submitList.Count == 0)//无学生批阅
            {
                correcttimer.Enabled = false;
                timerCmj.Enabled = false;
                drawitem.isCorrect = 0;
                DataPackage.Status = "4";
                App.UpdateCourseState(DataPackage.Key, 4);


                ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
                t.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        var r = ret as RetExamScore;
                        m_examScore = r;
                        var md = new PaperPenMetaData(r);
                        GlobalPaperPenData.SetData(DataPackage.ID, md);
                    }
                });
                NoStu_ShowCorrectResult();
            }
            else
            {
                ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
                t.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        var r = ret as RetExamScore;
                        m_examScore = r;
                        // The RetExamScore overload runs on the callback thread and queues its UI
                        // work with BeginInvoke.
                        UpdateCorrectSource(r);
                    }
                });
            }
        }

        /// <summary>
        /// The package moves to status 3 on the first grading result unless it is already 4.
        /// Entries without a model in m_stuModel are ignored.
        /// </summary>
        private void UpdateCorrectSource(RetExamScore ret)
        {

            var list = ret.data.list;
            // Counts status "0" entries that have a model.
            int nHasCorrectStudents = 0;    //已批阅数量

            //非作文添加已完成
            if (!(int.Parse(DataPackage.Status) == 4))
            {
                // Any response moves a live package to status 3, even before any student is
                // graded.
                DataPackage.Status = "3";
                App.UpdateCourseState(DataPackage.Key, 3);
            }
            foreach (var data in list)
            {
                System.Action action = null;

                if (!drawitem.m_stuModel.ContainsKey(data.uid))
                {
                    continue;
                }
                var model = drawitem.m_stuModel[data.uid];
                if (data.status == "0")
                {
                    nHasCorrectStudents++; //统计已提交批阅的人数
                    // Biz "336" keeps the model's current state here.
                    if (DataPackage.Biz != "336") model.Statu_type = PENSTATU_TYPE.Corrected;

                    // The lambda captures the variable nHasCorrectStudents, not its value when the
                    // action is queued. Each queued action therefore sees the count as it stands
                    // when the action runs. For example, if three graded entries are counted
                    // before any action runs, all three actions show 3.
                    action = () =>
                    {
                        // The counter only goes up. A count at or below the one shown leaves the
                        // text alone.
                        int nShowCount = int.Parse(correctNum.Text);
                        if (nShowCount == 0)
                        {
                            correctNum.Text = nHasCorrectStudents.ToString();
                            Num.Text = nHasCorrectStudents.ToString();
                        }
                        else if (nHasCorrectStudents > nShowCount)
                        {
                            correctNum.Text = nHasCorrectStudents.ToString();
                            Num.Text = nHasCorrectStudents.ToString();
                        }
                        // Grading is treated as complete once the graded count reaches the number
                        // of entries in submitList. The count must also be above zero, so an empty
                        // result alone never ends grading here. Example: 12 uids in submitList and
                        // 12 entries with status "0" move the package to status 4. Only the first
                        // action to get there completes it, while grading is still on (isCorrect 2).
                        if (drawitem.isCorrect == 2 && nHasCorrectStudents > 0 && nHasCorrectStudents >= drawitem.submitList.Count)
                        {
                            correcttimer.Enabled = false;
                            correcttimer.Stop();
                            drawitem.isCorrect = 0;
                            DataPackage.Status = "4";
                            App.UpdateCourseState(DataPackage.Key, 4);
                            // Walks the response list, not submitList, to find students who never
                            // submitted.
                            foreach (var item in list)
                            {
                                // Students missing from submitList are marked NoAnswer only for
                                // packages whose Biz is not "336". The other != model check leaves
                                // untouched the entry that queued this action.
                                if (!drawitem.submitList.Contains(item.uid) && drawitem.m_stuModel.ContainsKey(item.uid))
                                {
                                    var other = drawitem.m_stuModel[item.uid];
                                    if (other != model)
                                    {
                                        if (DataPackage.Biz != "336")
                                        {
                                            other.Statu_type = PENSTATU_TYPE.NoAnswer;
                                            if (drawitem.answerDic.ContainsKey(item.uid))
                                            {
                                                ModifyBg(drawitem.answerDic[item.uid]);
                                            }
                                        }
                                    }
                                }
                            }
                            // Both lists are emptied once grading completes, so GetNoSubmitCount
                            // then returns nTotalCount.
                            drawitem.submitList.Clear();
                            drawitem.unsubmitList.Clear();
                            // Stops draining pen points for this question.
                            timerCmj.Enabled = false;
                            if (DataPackage.Biz != "336")
                            {
                                continueCanvas.Visibility = Visibility.Hidden;
                                correctCanvas.Visibility = Visibility.Hidden;
                                netErrorCanvas.Visibility = Visibility.Hidden;
                                correctFinishCanvas.Visibility = Visibility.Visible;
                                finishTip.Text = "批阅完成";
                                ShowColumnResult();
                            }
                            else
                            {
                                ShowResultURL(DataPackage.AnsID);
                                writeingCorrect.Visibility = Visibility.Hidden;
                                switchScore.Visibility = Visibility.Visible;
                            }
                            // The result card shows the server's submit count, total and average
                            // duration.
                            ShowResultCard(ret.data.submitcount, ret.data.usertotal, ret.data.duration);
                        }
                    };
                    // Queued at Normal priority, so the actions run in the order the entries were
                    // counted.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                    
                }
            }
        }

        /// <summary>
        /// The messenger holds this control as a recipient, so the finalizer unregisters it as
        /// well.
        /// </summary>
        ~StuAnswerControl()
        {
            Messenger.Default.Unregister(this);
        }
        /// <summary>
        /// Replaces the first child of the parent grid with a ColumnResult page. It returns early
        /// if that page is already shown or the stored PageType says so. The existing browsers are
        /// moved into the new page instead of being created again.
        /// </summary>
        private void ShowColumnResult()
        {
            // Runs synchronously on the UI thread, so the page swap is done when this returns.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var list = Tool.FindVisualChild<UIElement>(ParentWindow.grid);
                var count = list.Count;
                // An empty parent grid leaves the page as it is.
                if (count == 0)
                    return;

                // Only the first visual child is inspected.
                var uie = Tool.FindVisualChild<UIElement>(ParentWindow.grid)[0];
                var col = uie as ColumnResult;
                if (col != null)
                    return;

                var curdata = GlobalPaperPenData.GetData(DataPackage.ID);
                if (curdata != null && curdata.PageType == PAGE_TYPE.ColumnPage)
                    return;

                if (curdata != null)
                    curdata.CurrentIndex = 268435455;
                // The package is marked finished before the page swap.
                DataPackage.Status = "4";
                App.UpdateCourseState(DataPackage.Key, 4);
                Console.WriteLine("课程包id:" + DataPackage.Key);
                logHelper.Info(GetType(),
                    "题目AnsId:" + DataPackage.AnsID + ",题目Biz:" + DataPackage.Biz + "展现分布图2.....");
                var uie0 = Tool.FindVisualChild<UIElement>(ParentWindow.grid)[0];
                // The old first child is removed even when the swap below does not take place.
                ParentWindow.grid.Children.Remove(uie0);

                var sr = new ColumnResult(ParentWindow, DataPackage);
                // The browsers move only when the removed child is exactly a StuAnswerControl,
                // matched by GetType().
                if (sr.GetType().Equals(typeof(ColumnResult)) && uie0.GetType().Equals(typeof(StuAnswerControl)))
                {
                    var suc = (StuAnswerControl) uie0;
                    var cols = Tool.FindVisualChild<UIElement>(suc.grid);
                    if (cols.Count > 0)
                    {

                        var swebnormal = (CefSharp.Wpf.ChromiumWebBrowser) Tool.FindBroswerByName(suc.grid, "webBrowser");
                        var swebError = (CefSharp.Wpf.ChromiumWebBrowser) Tool.FindBroswerByName(suc.grid, "webBrowserError");
                        // A WPF element can have only one parent, so the browsers are taken out of
                        // the old grid before the new page adds them.
                        Tool.RemoveBroswer(suc.grid);
                        // The design width of 1132 is scaled by screen width over 1920: on a
                        // 1366-wide screen it becomes about 805.4.
                        swebnormal.Width = 1132*SystemParameters.PrimaryScreenWidth/1920;
                        subRemarked = sr;
                        // The new page receives both browsers in its own grid.
                        sr.SetBrowserPage(swebnormal, swebError, DataPackage.Status);

                        // RegisterName throws if the name is already registered in this scope, so
                        // the old registration is removed first.
                        var oo = ParentWindow.grid.FindName("ColumnResult");
                        if (oo != null)
                        {
                            ParentWindow.grid.UnregisterName("ColumnResult");
                        }
                        ParentWindow.grid.RegisterName("ColumnResult", sr);
                        ParentWindow.grid.Children.Add(sr);
                        sr.ShowResultURL(DataPackage.AnsID);

                        subRemarked.HorizontalAlignment = HorizontalAlignment.Center;
                        subRemarked.VerticalAlignment = VerticalAlignment.Center;

                        if (curdata != null)
                        {
                            curdata.PageType = PAGE_TYPE.ColumnPage;
                        }

                    }
                }
                // Loads the final student answers on the page, whether it was created now or
                // earlier.
                if (subRemarked != null)
                {
                    subRemarked.GotStudentAns();
                }
            }));

        }

        /// <summary>
        /// Replaces the grid content with the normal and error browsers, in that order.
        /// </summary>
        public void SetBrowserPage(UIElement ppt, UIElement pptError, string status)
        {
            // Removes everything in the grid before adding the two browsers.
            grid.Children.RemoveRange(0, grid.Children.Count);
            grid.Children.Add(ppt);
            grid.Children.Add(pptError);
            // In status 4 the whole-question result loads at once.
            if(int.Parse(DataPackage.Status) == 4)
            ShowResultURL(DataPackage.AnsID);
        }

        /// <summary>
        /// SaveHandWrite receives the previous address together with the new one, so m_lastAddress
        /// must be updated only after that call.
        /// </summary>
        public void ShowResultURL(string publishid, double zoom = 100)
        {
            // Queued to the UI thread, where both the address change and the handwriting save
            // happen.
            this.Dispatcher.InvokeAsync(() =>
            {
                // The browser is found by name each time, since ShowColumnResult can move it to
                // another page.
                var webBrowser = (CefSharp.Wpf.ChromiumWebBrowser)Tool.FindBroswerByName(grid, "webBrowser");
                if (publishid != null &&  webBrowser != null)
                {
                    string url = UrlList.GetH5Result(publishid, zoom);
                    webBrowser.Address = url;
                    // Needs ParentWindow to be set, since its ink canvas is passed by ref.
                    ShadeMaskTool.SaveHandWrite(DataPackage.AnsID, m_lastAddress, url, ref ParentWindow.windowInkcanvas);
                    m_lastAddress = url;
                }
            });
        }
        /// <summary>
        /// Unsubmitted and unanswered cards are grey; every other state uses the blue tint.
        /// </summary>
        private void ModifyBg(AnswerDrawControl con)
        {
            if (con == null) return;
            // The card's DataContext must be a model; the grid builders set one on every card.
            PaperPenModel model = con.DataContext as PaperPenModel;
            if (model.Statu_type == PENSTATU_TYPE.UnSubmit || model.Statu_type == PENSTATU_TYPE.NoAnswer)
            {
                con.stuBorder.BorderBrush = nosubmitBorder;
                con.stuGrid.Background = nosubmitBg;
            }
            else
            {
                con.stuBorder.BorderBrush = submitedBorder;
                con.stuGrid.Background = submitedBg;
            }

        }

        /// <summary>
        /// nCurrentSelectItem holds a child position. It can be compared with Index because
        /// UpdateControlSort keeps the two aligned.
        /// </summary>
        private void ControlMouseLeave(object sender, MouseEventArgs e)
        {
            var s = sender as AnswerDrawControl;
            if (s != null)
            {
                var data = s.DataContext as PaperPenModel;
                // The selected card keeps its highlight when the mouse leaves.
                if(data.Index != nCurrentSelectItem)
                {
                    if (data.Statu_type == PENSTATU_TYPE.UnSubmit || data.Statu_type == PENSTATU_TYPE.NoAnswer)
                    {
                        s.stuBorder.BorderBrush = nosubmitBorder;
                    }
                    else
                    {
                        s.stuBorder.BorderBrush = submitedBorder;
                    }
                }
            }
        }  

      
        private void ControlMouseMove(object sender, MouseEventArgs e)
        {
            var s = sender as AnswerDrawControl;
            if (s != null)
            {
                // Hover turns the border the stronger blue; ControlMouseLeave puts the state
                // colour back.
                if (s.IsMouseOver)
                {
                    s.stuBorder.BorderBrush = selBrush;
                }
            }
        }

        /// <summary>
        /// Card colours: grey for no answer, light blue for submitted, and a stronger blue while
        /// hovered.
        /// </summary>
        System.Windows.Media.Brush nosubmitBorder = new SolidColorBrush(Color.FromRgb(241, 241, 241));
        System.Windows.Media.Brush nosubmitBg = new SolidColorBrush(Color.FromRgb(249, 249, 249));
        System.Windows.Media.Brush submitedBorder = new SolidColorBrush(Color.FromRgb(227, 239, 255));
        System.Windows.Media.Brush submitedBg = new SolidColorBrush(Color.FromRgb(247, 250, 254));
        System.Windows.Media.Brush selBrush = new SolidColorBrush(Color.FromRgb(158, 199, 255));
        /// <summary>
        /// The card highlighted by the last click. ModifyBg restores its state colours on the next
        /// click.
        /// </summary>
        AnswerDrawControl lastSelCard = null;
        /// <summary>
        /// Scratch field filled by TryGetValue in UpdateStarItem, UpdateStarFinalSource and
        /// sureBtn_Click, so it holds whichever card was looked up last.
        /// </summary>
        AnswerDrawControl drawControl = null;
        /// <summary>
        /// The star images are loaded once per control and shared by every star panel.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage starSel = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Res/images/Course/星星已选.png"));
        System.Windows.Media.Imaging.BitmapImage starUnSel = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Res/images/Course/星星未选.png"));
        /// <summary>
        /// In compare mode, a card with a visible checkbox toggles IsChecked instead of being
        /// selected. No trail popup opens in that case.
        /// </summary>
        private void ControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            var s = sender as AnswerDrawControl;
            // Assumes sender is a card that has a model.
            var data = s.DataContext as PaperPenModel;
            bool bIsCheck = false;
            // Restores the previous card's colours. On the first click there is no previous card,
            // and ModifyBg returns at once.
            ModifyBg(lastSelCard);
                 

            if (drawitem.m_modelControl.ContainsKey(data.Index))
            {
                var c = drawitem.m_modelControl[data.Index];
                if (c == null)
                    return;
                // index is the child position, which UpdateControlSort keeps equal to data.Index.
                int index = ViewGrid.Children.IndexOf(c);
                if (int.Parse(DataPackage.Status) >= 2)
                {
                    if (bClickCompare && (c.chkBtn.Visibility == Visibility.Visible))
                    {
                        bIsCheck = true;
                        // IsChecked is a "true" or "false" string, which Convert.ToBoolean reads.
                        if (Convert.ToBoolean(data.IsChecked)) 
                        {
                            data.IsChecked = "false";
                        }
                      
                        else
                        {
                            data.IsChecked = "true";                           
                        }                        
                    }
                    else if (data.Uid != null)
                    {
                        // A student's answer page opens only for "ans" cards that are unanswered,
                        // waiting for stars or starred. For packages whose Biz is not "336", it
                        // opens for graded or unanswered cards.
                        if(DataPackage.Type == "ans" && (data.Statu_type == PENSTATU_TYPE.NoAnswer || data.Statu_type == PENSTATU_TYPE.WaitJudge || data.Statu_type == PENSTATU_TYPE.Judged)
                            || (DataPackage.Biz != "336" && (data.Statu_type == PENSTATU_TYPE.Corrected || data.Statu_type == PENSTATU_TYPE.NoAnswer)))
                        {
                            // bIsCheck is always false on this path.
                            if (!bIsCheck)
                            {
                                lastSelCard = c;
                                nCurrentSelectItem = index;
                                c.stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(158, 199, 255));
                                c.stuGrid.Background = new SolidColorBrush(Color.FromRgb(239, 246, 255));
                            }
                            // An int argument picks the index overload over the zoom overload.
                            ShowStudentAns(nCurrentSelectItem);
                        }
                    }
                }
                // Outside compare mode, the card is selected in every status, including those
                // below 2.
                if(!bIsCheck)
                {
                    lastSelCard = c;
                    nCurrentSelectItem = index;
                    c.stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(158, 199, 255));
                    c.stuGrid.Background = new SolidColorBrush(Color.FromRgb(239, 246, 255));
                    // The look-at-student event is recorded only in status 4, or in status 3 or
                    // later for Biz "336".
                    if (int.Parse(DataPackage.Status) == 4 || (DataPackage.Biz == "336" && int.Parse(DataPackage.Status) >= 3))
                    {
                        evExercise.EventLookStudent();
                    }
                }
                        
                
            }
            // Compare clicks open no popup.
            if(!bIsCheck)
                PopTrail(sender, e);
        }

        /// <summary>
        /// Cards still being answered open a small overlay at 1261/1920 of the screen width. For
        /// 1920x1080, dDeviceHeith is 1024, so the top is 74 × 1024 / 1010 ≈ 75. Cards in
        /// collection or grading open the full-screen trail window. Other states open nothing.
        /// </summary>
        private void PopTrail(object sender, MouseButtonEventArgs e)
        {
            var w = sender as AnswerDrawControl;
            var model = w.DataContext as PaperPenModel;
            if (model == null) return;
            this.Dispatcher.InvokeAsync(() =>
            {
                // Cards not yet submitted, or just submitted, show the small live-handwriting
                // overlay.
                if (model.Statu_type == PENSTATU_TYPE.UnSubmit || model.Statu_type == PENSTATU_TYPE.Submited)
                {
                    var bg = new NameListBackground();
                    // The clicked student's uid is stored globally with the ":Single" suffix.
                    App.UserIdMouseDown = model.Uid + ":Single";
                    var single = new SingleHandWriteControl(model.Uid, w.remData);
                    // Clicks handled inside the overlay do not reach the background canvas.
                    single.MouseLeftButtonDown += handwriteControl_MouseLeftButtonDown;
                    // Closing the overlay closes its background window.
                    single.close = () => bg.Close();
                    bg.can.Children.Add(single);
                    // On a 1366-wide screen the left edge is 1261 × 1366 / 1920 ≈ 897.1.
                    Canvas.SetLeft(single, 1261 * dDeviceWidth / 1920);
                    if (SystemParameters.PrimaryScreenHeight > 768)
                    {
                        Canvas.SetTop(single, 74 * dDeviceHeith / 1010);
                    }
                    else
                    {
                        // Screens 768 high or less use the smaller top margin: 50 × 712 / 1010 ≈
                        // 35.2 on 1366x768.
                        Canvas.SetTop(single, 50 * dDeviceHeith / 1010);
                    }

                    // The owner is the grandparent window, so ParentWindow.m_parent.m_parent must
                    // be set.
                    bg.Owner = this.ParentWindow.m_parent.m_parent;
                    bg.can.MouseLeftButtonDown += can_MouseLeftButtonDown;
                    bg.Show();
                    bg.SetTimeTopmost();

                }
                else if (model.Statu_type == PENSTATU_TYPE.Correcting || model.Statu_type == PENSTATU_TYPE.Pulling
                    || model.Statu_type == PENSTATU_TYPE.Pulled || (DataPackage.Biz == "336" && model.Statu_type == PENSTATU_TYPE.NoAnswer))
                {
                    // processPoints is filled only once DrawByPoints has loaded the card's
                    // strokes.
                    MaxHandWriteWindow mh = new MaxHandWriteWindow(DataPackage.AnsID, model.Uid, w.processPoints);
                    mh.Height = SystemParameters.PrimaryScreenHeight - 56;
                    mh.Width = SystemParameters.PrimaryScreenWidth;
                    // The window can slow the submit queue through ExpandTime.
                    mh.expand = ExpandTime;
                    mh.Show();
                    
                    // Parented to the result window at offset 0, 0.
                    Tool.WindowSetParent(mh, ParentWindow, 0, 0);
                }
                
            });
        }
        /// <summary>
        /// 0 slows the submit queue to nTimeout × 3 = 1500 ms. Any other value restores 500 ms.
        /// </summary>
        private void ExpandTime(int nNormal)
        {
            if (nNormal == 0)
            {
                timerSubmit.Interval = nTimeout * 3;
            }
            else
            {
                timerSubmit.Interval = nTimeout;
            }
        }
        /// <summary>
        /// Marking the click handled keeps it from reaching the background canvas handler below.
        /// </summary>
        private void handwriteControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Only the first SingleHandWriteControl found on the canvas has its Action run.
        /// </summary>
        private void can_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var can = sender as System.Windows.Controls.Canvas;
            var n = can.Children.Count;
            for (int j = 0; j < n; j++)
            {
                var userControl = can.Children[j] as SingleHandWriteControl;

                if (userControl != null)
                {
                    userControl.Action();
                    return;
                }
            }


        }
        private void InitRightWindowStyle()
        {
            submitBorder.Visibility = Visibility.Visible;
            submitCanvas.Visibility = Visibility.Visible;
            noSubmitCanvas.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 主要显示学生作答状态，在线列表
        /// </summary>
        private void InitStuControl()
        {
            // Returns at once when the shared item already has models, so only a fresh item
            // fetches its student list.
            if (drawitem.m_stuModel.Count > 0) return;
            if(nLoopCount == 3)
            {
                nLoopCount = 0;
                return;
            }
            // The answering canvas shows before the request goes out.
            this.Dispatcher.Invoke(new Action(() =>{
                correctCanvas.Visibility = Visibility.Hidden;
                correctFinishCanvas.Visibility = Visibility.Hidden;
                netErrorCanvas.Visibility = Visibility.Hidden;
                continueCanvas.Visibility = Visibility.Visible;
            }));
            this.Dispatcher.InvokeAsync(() =>
            {
                if (DataPackage.StatusID != null && DataPackage.StatusID != "")
                {
                    var ge = new ProtocolGetExaming(DataPackage.StatusID);
                    ge.SendAsync((int s, int i, object ret) =>
                    {
                        if (s == 0 && i == 0)
                        {
                            nLoopCount = 0;
                            // The answering clock starts from a successful fetch, not from Init.
                            drawitem.startTime = DateTime.Now;
                            // Starts the one-second clock that shows elapsed time and
                            // submitted/total.
                            timer.Enabled = true;
                            Dispatcher.InvokeAsync(() =>
                            {                                    
                                // TickCount brackets the grid build only for the log line below.
                                int start = Environment.TickCount;
                                int row = 1;
                                int col = 0;
                                ViewCanvas.Height = noSubmitpanel.Height;
                                ViewGrid.Height = noSubmitpanel.Height;
                                ViewGrid.Children.Clear();
                                ViewGrid.RowDefinitions.Clear();
                                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                                var r = ret as RetExaming;
                                var list = r.data.list;
                                int num = 0;
                                nTotalCount = list.Count;
                                for (int k = 0; k < list.Count; k++)
                                {
                                    // Only entries with status "1" get a card. nTotalCount still
                                    // counts the whole list.
                                    if (list[k].status == "1")
                                    {
                                        if (!drawitem.allstuList.Contains(list[k].uid))
                                            drawitem.allstuList.Add(list[k].uid);
                                        var model = new PaperPenModel();
                                        model.Index = num;
                                        model.Uid = list[k].uid;
                                        model.Nicename = list[k].nicename;
                                        model.Statu_type = PENSTATU_TYPE.UnSubmit;
                                        model.IsChecked = "false";
                                        // Pen connection states from the manager, keyed by uid.
                                        var dicMapping = manaInstance.dicMappingRef;
                                        // Only students whose pen mapping is ONLINE start in
                                        // unsubmitList and get their notes cleared. Offline
                                        // students still get a card.
                                        if (dicMapping.ContainsKey(list[k].uid) && dicMapping[list[k].uid].connectType == CONNECT_TYPE.ONLINE)
                                        {
                                            PenCommonTool.ClearNote(DataPackage.AnsID, list[k].uid, bChoiceType);//添加学生
                                            drawitem.unsubmitList.Add(model.Uid);
                                        }

                                        if (!drawitem.m_stuModel.ContainsKey(model.Uid))
                                        {
                                            drawitem.m_stuModel.Add(model.Uid, model);
                                        }
                                        else
                                        {
                                            drawitem.m_stuModel[model.Uid] = model;
                                        }
                                        var uc_cardDraw = new AnswerDrawControl();
                                        uc_cardDraw.GetDataPack(DataPackage);
                                        ViewGrid.Children.Add(uc_cardDraw);
                                        Grid.SetRow(uc_cardDraw, row);
                                        Grid.SetColumn(uc_cardDraw, col);
                                        if (!drawitem.answerDic.ContainsKey(list[k].uid))
                                        {
                                            drawitem.answerDic.Add(list[k].uid, uc_cardDraw);
                                        }
                                        else
                                            drawitem.answerDic[list[k].uid] = uc_cardDraw;
                                        if (!drawitem.m_modelControl.ContainsKey(num))
                                        {
                                            drawitem.m_modelControl.Add(num, uc_cardDraw);
                                        }
                                        else
                                        {
                                            drawitem.m_modelControl[num] = uc_cardDraw;
                                        }
                                        num++;
                                        uc_cardDraw.DataContext = model;
                                        uc_cardDraw.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                                        uc_cardDraw.MouseMove += new MouseEventHandler(ControlMouseMove);
                                        uc_cardDraw.MouseLeave += new MouseEventHandler(ControlMouseLeave);
                                        uc_cardDraw.SubmitState.Visibility = Visibility.Visible;
                                        uc_cardDraw.TakeTime.Visibility = Visibility.Collapsed;
                                        uc_cardDraw.Rec.Visibility = Visibility.Collapsed;


                                        if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2) 
                                        {
                                            if (num % 2 == 0)
                                            {
                                                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                                                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                                            }                                                                                          
                                            col = 0;
                                            row += 2;
                                        }
                                        else
                                            col+= 2;

                                    }
                                }
                                // With 5 cards the height is (2 + 2) × dOneLineHeight.
                                double aterHei = (num / 2 + 2) * dOneLineHeight;
                                ViewCanvas.Height = aterHei;
                                ViewGrid.Height = aterHei;

                                int end = Environment.TickCount;
                                int timeend = Math.Abs((end - start));
                                Console.WriteLine("打开界面耗时：" + timeend);
                                // The new metadata object is read back so its student count can be
                                // set.
                                GlobalPaperPenData.SetData(DataPackage.ID, new PaperPenMetaData());
                                var curdata = GlobalPaperPenData.GetData(DataPackage.ID);
                                // The stored metadata is replaced with an empty one, and
                                // TotalStudentNum counts online students only.
                                curdata.TotalStudentNum = drawitem.unsubmitList.Count;
                            });
                        }
                        else
                        {
                            nLoopCount++;
                            InitStuControl();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// score is always 0 here, so every entry with status "0" or "2" counts as uploaded (star
        /// type 1). Every other entry gets type 2. Cards are updated only for Biz "336" or Type
        /// "ans".
        /// </summary>
        public void UpdateStarFinalSource(ref PaperPenMetaData md)
        {
            var ret = md.raw_data;
            string status = "";
            var list = ret.data.list;
            int nProgress = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Each entry records its position in the list.
                list[i].index = i;
                var score = 0d;
                int nStarType = 0;
                if (list[i].status == "0" || list[i].status == "2")
                {
                    if (score == 0)
                    {
                        nStarType = 1;   //待评价
                        nProgress++;
                        if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                        {
                            // Captures nProgress itself, so each queued update shows the count at
                            // the moment it runs.
                            Dispatcher.InvokeAsync(() => {
                                correctNum.Text = nProgress.ToString();
                            });
                        }
                    }
                }
                else  //已评价
                {
                    nStarType = 2;
                }
                if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                    UpdateStarItem(list[i], status, nStarType, score);
            }
            // Runs on the UI thread and blocks the OnGet callback until it is done.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // With an empty submitList this check always passes, so collection ends on the
                // first response. For "ans", cards wait for stars and the package goes to status
                // 4. For "336", grading starts with correcttimer.
                if (nProgress >= drawitem.submitList.Count)
                {

                    // Both the collection poll and the point drain stop once collection ends.
                    gettimer.Enabled = false;
                    timerCmj.Enabled = false;

                    if (DataPackage.Biz == "336" || DataPackage.Type == "ans")
                    {
                        for (var i = 0; i < list.Count; i++)
                        {
                            PaperPenModel data = null;
                            drawitem.m_stuModel.TryGetValue(list[i].uid, out data);
                            if (data == null)
                                continue;

                            // The card is looked up by the model's position.
                            this.drawitem.m_modelControl.TryGetValue(data.Index, out drawControl);
                            if (drawControl == null)
                                continue;
                            if (list[i].status == "0" || list[i].status == "2")
                            {
                                if (DataPackage.Type == "ans")
                                {
                                    data.Statu_type = PENSTATU_TYPE.WaitJudge;
                                    drawControl.JudgeState.Visibility = Visibility.Hidden;
                                    drawControl.waitJudge.Visibility = Visibility.Visible;
                                    // The wait-for-stars button opens the star popup.
                                    drawControl.waitJudge.MouseDown += judge_MouseDown;
                                }
                                else
                                {
                                    data.Statu_type = PENSTATU_TYPE.Pulled;
                                }
                            }
                            else
                            {
                                data.Statu_type = PENSTATU_TYPE.NoAnswer;
                                ModifyBg(drawControl);
                            }

                            if (bClickCompare)
                            {
                                drawControl.chkBtn.Visibility = Visibility.Visible;
                                drawControl.chkBtn.Checked -= Btn_Checked;
                                drawControl.chkBtn.Checked += new RoutedEventHandler(Btn_Checked);
                                drawControl.chkBtn.Unchecked -= Btn_UnChecked;
                                drawControl.chkBtn.Unchecked += new RoutedEventHandler(Btn_UnChecked);
                            }
                        }
                        if (DataPackage.Type == "ans")
                        {
                            // "ans" packages finish here: result card, item state 0 and status 4.
                            ShowResultCard(ret.data.submitcount, ret.data.usertotal, ret.data.duration);
                            drawitem.isCorrect = 0;
                            DataPackage.Status = "4";
                            App.UpdateCourseState(DataPackage.Key, 4);
                        }
                        else if (DataPackage.Biz == "336")
                        {
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                continueCanvas.Visibility = Visibility.Hidden;
                                correctCanvas.Visibility = Visibility.Hidden;
                                writeingCorrect.Visibility = Visibility.Visible;
                                correctTip.Text = "批阅中";
                                correctNum.Text = "0";
                                correctTotalNum.Text = nTotalCount.ToString();

                                Num.Text = "0";
                                TotalNum.Text = nTotalCount.ToString();
                            });
                            // "336" packages go on into grading.
                            correcttimer.Enabled = true;
                        }
                        // Set for both "ans" and "336"; the error and retry handlers read it.
                        bFinishGet = true;
                        // Inside Invoke, so the canvases can be changed directly.
                        netErrorCanvas.Visibility = Visibility.Hidden;
                        correctCanvas.Visibility = Visibility.Hidden;
                        finishTip.Text = "收取完成";
                        correctFinishCanvas.Visibility = Visibility.Visible;
                        if (drawitem.submitList.Count > 0)
                        {
                            logHelper.Info(GetType(), "收取作答材料已完成，除当前学生外，其他学生收取批阅已完成，真正的完成学生数有：" + drawitem.submitList.Count + "个，待批阅学生有：" + drawitem.unsubmitList.Count + "个");
                        }
                        else
                        {
                            logHelper.Info(GetType(), "收取作答材料已完成，除当前学生外，其他学生收取批阅已完成，无在线学生");
                        } 
                    }
                    else
                    {
                        // Other packages move to the grading poll without the card changes above.
                        correcttimer.Enabled = true;
                    }
                }
            }));
        }

        /// <summary>
        /// nStarType 0 draws the stars from nScore. 1 means uploaded. 2 means not uploaded.
        /// isCorrect false is the final-load path: type 1 becomes NoAnswer with the judge click
        /// attached, and type 2 becomes Corrected.
        /// </summary>
        public void UpdateStarItem(ExamScoreItem.StudentAnsItem data, string status, int nStarType, double nScore, bool isCorrect = true)
        {
            PaperPenModel model = null;
            // Entries without a model are skipped.
            drawitem.m_stuModel.TryGetValue(data.uid, out model);
            if (model != null)
            {
                drawitem.m_modelControl.TryGetValue(model.Index, out drawControl);
                if (drawControl == null)
                    return;
                // The judge area shares the student's model.
                drawControl.JudgeState.DataContext = model;
                if (nStarType == 0)//已批阅
                {
                    model.Statu_type = PENSTATU_TYPE.Judged;
                    WrapPanel wrap = new WrapPanel();
                    // nScore is a star count here, because UpdateANSFinalSource passes score / 20.
                    CreateStar(nScore, wrap);
                    drawControl.starPanel.Children.Clear();
                    drawControl.starPanel.Children.Add(wrap);
                    drawControl.JudgeState.Visibility = Visibility.Hidden;
                    drawControl.SubmitState.Visibility = Visibility.Hidden;
                }

                else if (nStarType == 1)//已上传待评价
                {
                    // isCorrect false is the final load, where an upload with no stars shows the
                    // judge button.
                    model.Statu_type = isCorrect ? PENSTATU_TYPE.WaitJudge : PENSTATU_TYPE.NoAnswer;
                    if (!isCorrect)
                    {
                        drawControl.waitJudge.MouseDown += judge_MouseDown;
                    }


                    if (bClickCompare)
                    {
                        drawControl.chkBtn.Visibility = Visibility.Visible;
                        drawControl.chkBtn.Checked -= Btn_Checked;
                        drawControl.chkBtn.Checked += Btn_Checked;
                        drawControl.chkBtn.Unchecked -= Btn_UnChecked;
                        drawControl.chkBtn.Unchecked += Btn_UnChecked;
                    }
                    drawControl.SubmitState.Visibility = Visibility.Hidden;
                    drawControl.Rec.Visibility = Visibility.Hidden;
                    drawControl.TakeTime.Visibility = Visibility.Hidden;

                    // WaitJudge shows the wait button, and NoAnswer shows the judge area instead.
                    if (model.Statu_type == PENSTATU_TYPE.WaitJudge)
                    {
                        drawControl.JudgeState.Visibility = Visibility.Hidden;
                        drawControl.waitJudge.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        drawControl.JudgeState.Visibility = Visibility.Visible;
                    }

                }
                else if (nStarType == 2)//学生还未提交
                {
                    // The final load marks a non-uploaded entry Corrected, while live polling
                    // marks it Correcting.
                    model.Statu_type = isCorrect ? PENSTATU_TYPE.Correcting : PENSTATU_TYPE.Corrected;
                    drawControl.JudgeState.Visibility = Visibility.Hidden;
                    drawControl.SubmitState.Visibility = Visibility.Visible;
                    drawControl.Rec.Visibility = Visibility.Hidden;
                    drawControl.TakeTime.Visibility = Visibility.Hidden;
                    // These cards get checkboxes only on the final load.
                    if (bClickCompare && (isCorrect == false))
                    {
                        drawControl.chkBtn.Visibility = Visibility.Visible;
                        drawControl.chkBtn.Checked -= Btn_Checked;
                        drawControl.chkBtn.Checked += Btn_Checked;
                        drawControl.chkBtn.Unchecked -= Btn_UnChecked;
                        drawControl.chkBtn.Unchecked += Btn_UnChecked;
                    }
                }
                // The card colours follow the new state.
                ModifyBg(drawControl);
            }
        }

        /// <summary>
        /// Star i is filled while i &lt; value, so 3 fills three stars and 2.5 also fills three (i
        /// = 0, 1, 2).
        /// </summary>
        private void CreateStar(double value, WrapPanel wrap)
        {
            for (int i = 0; i < 5; i++)
            {
                Image img = new Image();
                if (i < value)
                {
                    img.Source = starSel;
                }
                else
                {
                    img.Source = starUnSel;
                }
                if (i == 0)
                {
                    // Five 12 px stars with 5 px gaps after the first make a row 5 × 12 + 4 × 5 =
                    // 80 px wide.
                    img.Margin = new Thickness(0);
                }
                else
                {
                    img.Margin = new Thickness(5, 0, 0, 0);
                }
                img.Width = 12;
                img.Height = 12;
                wrap.Children.Add(img);
                wrap.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        private void Btn_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox takes the card's model as its DataContext.
            var check = sender as CheckBox;
            if (check == null)
                return;
            var data = check.DataContext as PaperPenModel;
            if (data == null)
                return;

            OnSelect(data,check);

            // Marked handled so the routed Checked event does not reach ancestors.
            e.Handled = true;
        }
        private void Btn_UnChecked(object sender, RoutedEventArgs e)
        {
            var check = sender as CheckBox;
            if (check == null)
                return;
            var data = check.DataContext as PaperPenModel;
            if (data == null)
                return;
            OnUnSelect(data, check);
            e.Handled = true;
        }

        /// <summary>
        /// checkDic holds 0 for a checked student and 1 for an unchecked one. The compare button
        /// turns green from two picks. A fifth pick is reverted on the model and a toast is shown.
        /// </summary>
        private void OnSelect(PaperPenModel data, CheckBox check)
        {
            if (data == null || check == null) return;

            int key = 0;
            // The count rises before the limit check, so the fifth pick brings it to 5.
            nCheckCount++;
            if (checkDic.ContainsKey(data.Uid))
            {
                checkDic[data.Uid] = key;
            }
            else
            {
                checkDic.Add(data.Uid, key);
            }

            if(nCheckCount>1)
            {
                // Green marks the compare button as usable.
                ok.Background = new SolidColorBrush(Color.FromRgb(0, 193, 138));
            }

            if(nCheckCount >4 )
            {
                data.IsChecked = "false";
                check.DataContext = data;
                CommonToast cc = new CommonToast();
                cc.ShowToastFail("最多同时对比查看四位学生");
            }
        }

        /// <summary>
        /// A uid that was never checked is recorded as unchecked without lowering the count.
        /// </summary>
        private void OnUnSelect(PaperPenModel data, CheckBox check)
        {
            if (data == null || check == null) return;

            // 1 marks an unchecked uid, and OK_MouseDown skips such entries.
            int key = 1;
            if (checkDic.ContainsKey(data.Uid))
            {
                checkDic[data.Uid] = key;
                nCheckCount--;
            }
            else
            {
                checkDic.Add(data.Uid, key);
            }
            if(nCheckCount >1)
            {
                ok.Background = new SolidColorBrush(Color.FromRgb(0, 193, 138));
            }
            else
            {
                // Turns grey again below two picks.
                ok.Background = new SolidColorBrush(Color.FromRgb(219, 219, 219));
            }
        }

        /// <summary>
        /// Values are 0 for checked and 1 for unchecked, and only 0 entries are compared.
        /// </summary>
        int nCheckCount = 0;
        /// <summary>
        /// Keyed by uid. OnSelect and OnUnSelect fill it, and InitCompareView empties it.
        /// </summary>
        Dictionary<string, int> checkDic = new Dictionary<string, int>();

        /// <summary>
        /// Compare is offered only with more than one student, and only for Biz "336" or Type
        /// "ans".
        /// </summary>
        private void ShowCompare()
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                if (nTotalCount > 1 && (DataPackage.Biz == "336" || DataPackage.Type == "ans"))
                {
                    compareBtn.Visibility = Visibility.Visible;
                }
            });
           
        }
        /// <summary>
        /// Set to judgeview when the popup first opens. sureBtn_Click reads its star value, so a
        /// popup must have opened before.
        /// </summary>
        Controls.JudgeView judge = null;
        //开启手势对比
        private void Compare_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cards still being collected get no checkbox, and neither do cards whose handwriting
            // is still loading (HandwriteLoadDic 1).
            // Each handler is detached before it is attached, here and wherever a card's checkbox
            // is shown, so a checkbox counts a check once however often compare mode opens.
            bClickCompare = true;
            // Starts the pick count afresh each time compare mode opens.
            nCheckCount = 0;
            // Shows OK and cancel in place of the compare button.
            okcancelBtn.Visibility = Visibility.Visible;
            compareBtn.Visibility = Visibility.Hidden;
            foreach (var obj in ViewGrid.Children)
            {
                var con = obj as AnswerDrawControl;
                if (con == null)
                {
                    continue;
                }
                var model = con.DataContext as PaperPenModel;
                // Cards still collecting get no checkbox.
                if (model != null  && model.Statu_type != PENSTATU_TYPE.Pulling)
                {
                    if (HandwriteLoadDic.ContainsKey(model.Uid))
                    {

                        if (HandwriteLoadDic[model.Uid] == 0)
                        {
                            con.chkBtn.Checked -= Btn_Checked;
                            con.chkBtn.Checked += Btn_Checked;
                            con.chkBtn.Unchecked -= Btn_UnChecked;
                            con.chkBtn.Unchecked += Btn_UnChecked;
                            con.chkBtn.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            con.chkBtn.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        con.chkBtn.Checked -= Btn_Checked;
                        con.chkBtn.Checked += Btn_Checked;
                        con.chkBtn.Unchecked -= Btn_UnChecked;
                        con.chkBtn.Unchecked += Btn_UnChecked;
                        con.chkBtn.Visibility = Visibility.Visible;
                    }

                }
            }
        }
        /// <summary>
        /// 退出对比
        /// </summary>
        public void InitCompareView()
        {
            // Resets every checked model and hides all checkboxes.
            bClickCompare = false;
            // OK returns to grey.
            ok.Background = new SolidColorBrush(Color.FromRgb(219, 219, 219));
            okcancelBtn.Visibility = Visibility.Hidden;
            compareBtn.Visibility = Visibility.Visible;
           
            // The keys are copied first, and each checked model is reset through m_stuModel.
            List<string> listKeys = new List<string>(checkDic.Keys);
            int count = listKeys.Count;
            for (int i = 0; i < count; i++)
            {
                PaperPenModel model = null;
                drawitem.m_stuModel.TryGetValue(listKeys[i], out model);
                if (model != null)
                {
                    model.IsChecked = "false";
                }
            }
            // nCheckCount is left as it is; Compare_MouseDown zeroes it when compare mode opens
            // again.
            checkDic.Clear();
            foreach (var obj in ViewGrid.Children)
            {
                var con = obj as AnswerDrawControl;
                if (con == null)
                {
                    continue;
                }
                con.chkBtn.Visibility = Visibility.Hidden;
                
            }
        }

        private void Cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InitCompareView();
        }
        //对比手势
        private void OK_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Needs at least two checked students. Only entries marked 0 are passed to the compare
            // window.
            if (nCheckCount > 1)
            {
                List<CompareInfo> checkList = new List<CompareInfo>();
                List<string> list = new List<string>(checkDic.Keys);
                int count = 0;
                // Walks a copy of the keys in the dictionary's enumeration order.
                while (count < list.Count)
                {
                    var key = list[count];
                    if (checkDic[key] == 0)
                    {
                        var info = new CompareInfo();
                        info.uid = key;
                        PaperPenModel model = null;
                        drawitem.m_stuModel.TryGetValue(key, out model);
                        if (model != null)
                        {
                            info.username = model.Nicename;
                        }
                        if (drawitem.answerDic.ContainsKey(key))
                        {
                            var con = drawitem.answerDic[key];
                            if (con != null)
                            {
                                // remData is the card's stroke data, passed to the compare window.
                                info.rbPoint = con.remData;
                            }
                        }
                        checkList.Add(info);
                    }
                    count++;
                }
                // Sized like the trail window: full width and screen height less 56.
                HandwriteCompareWindow frm = new HandwriteCompareWindow(checkList);
                frm.Height = SystemParameters.PrimaryScreenHeight - 56;
                frm.Width = SystemParameters.PrimaryScreenWidth;
                frm.Show();
                Tool.WindowSetParent(frm, ParentWindow, 0, 0);
                // Leaves compare mode once the window is open.
                InitCompareView();
            }
        }

        /// <summary>
        /// 评星界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void judge_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The popup is placed using judgeview.ActualWidth. This works on first use because a
            // Hidden element is still measured, unlike a Collapsed one.
            if (bClickCompare) return;//对比模式不开放批阅
            // The popup opens only from a Border whose DataContext is a model.
            var bd = sender as Border;
            if (bd == null) return;
            var pm = bd.DataContext as PaperPenModel;
            if (pm == null) return;

            ZGExercise ZGExercise =
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ZGExercise>();
            // Records a judge-student event before opening.
            ZGExercise.EventJudgeStudent();
            judge = judgeview;
            judgeview.cancelBtn.Click += new RoutedEventHandler(cancelBtn_Click);
            judgeview.sureBtn.Click += new RoutedEventHandler(sureBtn_Click);
            // Gives the card's top-left corner in ViewCanvas coordinates, the canvas the popup
            // sits on.
            GeneralTransform gt = bd.TransformToAncestor(ViewCanvas);
            Point pt = gt.Transform(new Point(0, 0));
            // An even Index is a left-column card: the popup aligns to the card's left edge and
            // uses the left-tail background. For a right-column card of width 284, the left edge
            // is x + 284 − W − 142 + 25 = x + 167 − W, where W is the popup width.
            if (pm.Index%2==0)
            {
                Canvas.SetLeft(judgeview, pt.X+3);
                // The popup's top sits just below the clicked border.
                Canvas.SetTop(judgeview, pt.Y + bd.ActualHeight);
                string imgsrc = "pack://application:,,,/Res/images/Course/星星评价背景_左.png";
                ImageBrush ib = new ImageBrush();
                ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgsrc));

                judgeview.canvas.Background = ib;
            }
            else
            {
                double lenth = bd.ActualWidth;
                double offsetx = 25;
                Canvas.SetLeft(judgeview, pt.X + lenth - judgeview.ActualWidth - lenth * 0.5 + offsetx);
                Canvas.SetTop(judgeview, pt.Y + bd.ActualHeight);
                string imgsrc = "pack://application:,,,/Res/images/Course/星星评价背景.png";
                ImageBrush ib = new ImageBrush();
                ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgsrc));

                judgeview.canvas.Background = ib;
            }
            judgeview.Visibility = Visibility.Visible;
            // The star value starts at 0, so confirming without choosing does nothing.
            judge.star.Value = 0;
        }

        /// <summary>
        /// Zero stars submits nothing. The score goes to the card at nCurrentSelectItem, which is
        /// not necessarily the card whose judge button opened the popup. The student's record id is
        /// fetched first, and then the score is set.
        /// </summary>
        private void sureBtn_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (judge.star.Value == 0) return;
            PaperPenModel pm = null;
            // nCurrentSelectItem must point at a card; -1 or a position with no card returns.
            if (!drawitem.m_modelControl.ContainsKey(nCurrentSelectItem)) return;

            pm = drawitem.m_modelControl[nCurrentSelectItem].DataContext as PaperPenModel;
            if (pm == null) return;
            
            ExamScoreItem.StudentAnsItem data = null;
            // m_examScore must have loaded; the student is found by uid in its list.
            int count = m_examScore.data.list.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_examScore.data.list[i].uid == pm.Uid)
                {
                    data = m_examScore.data.list[i];
                    break;
                }
            }
            if (data == null) return;
            try
            {
                // First request: fetch the student's answer record to get its id.
                var stuscore = new ProtocolStuscore(DataPackage.AnsID, data.uid);
                stuscore.SendAsync((s, i, ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            var r = ret as RetStuscore;
                            // Stars are sent as a score out of 100: 4 stars becomes 80.
                            var nScore = Convert.ToInt32(judge.star.Value) * 20;
                            // Second request: set the score on that record id.
                            var setScore = new SetStudentScore(r.data.id, nScore.ToString());
                            setScore.SendAsync((ss, ii, ret1) =>
                            {
                                if (ss == 0 && ii == 0)
                                {
                                    this.Dispatcher.InvokeAsync(() =>
                                    {
                                        var md = GlobalPaperPenData.GetData(DataPackage.ID);
                                        // The matched entry stores the score as a string out of
                                        // 100.
                                        data.score = nScore.ToString();

                                        WrapPanel wrap = new WrapPanel();
                                        // The card's stars are drawn from the popup value.
                                        CreateStar(judge.star.Value, wrap);
                                        drawitem.m_modelControl.TryGetValue(nCurrentSelectItem, out drawControl);
                                        if (drawControl != null)
                                        {
                                            drawControl.starPanel.Children.Clear();
                                            drawControl.starPanel.Children.Add(wrap);
                                            drawControl.JudgeState.Visibility = Visibility.Collapsed;
                                            drawControl.waitJudge.Visibility = Visibility.Collapsed;
                                            // The popup closes only when the card was found.
                                            judgeview.Visibility = Visibility.Hidden;
                                        }
                                    });

                                }
                            });
                        });

                    }
                });
            }
            catch (Exception ex)
            {
                logHelper.Error(GetType(), "", ex);
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            judgeview.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Compare mode flag. Compare_MouseDown sets it and InitCompareView clears it; the checkbox
        /// code and judge_MouseDown read it.
        /// </summary>
        bool bClickCompare = false;

        /// <summary>
        /// Final load: the grid, models and timers are cleared first. Up to three immediate retries
        /// follow, and the third failure resets the counter and stops.
        /// </summary>
        public void GotStudentAns()
        {
            if(nLoopCount == 3)
            {
                nLoopCount = 0;
                return;
            }
              // The grid, models and timers are cleared synchronously before the request is sent.
              this.Dispatcher.Invoke(new Action(() =>
              {
                ViewGrid.Children.Clear();
                  continueCanvas.Visibility = Visibility.Hidden;
                  correctCanvas.Visibility = Visibility.Hidden;
                  netErrorCanvas.Visibility = Visibility.Hidden;
                  correctFinishCanvas.Visibility = Visibility.Visible;
                  timer.Stop();
                  correcttimer.Stop();
                  gettimer.Stop();
                  // answerDic is not cleared; its entries are overwritten by uid as the cards are
                  // rebuilt.
                  drawitem.m_stuModel.Clear();
                  drawitem.m_modelControl.Clear();
              }));
            ShowResultURL(DataPackage.AnsID);
            var md = GlobalPaperPenData.GetData(DataPackage.ID);
            ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
            t.SendAsync((int s, int i, object ret) =>
            {
                if (s == 0 && i == 0)
                {
                    nLoopCount = 0;
                    var r = ret as RetExamScore;
                    m_examScore = r;
                    var mdTemp = new PaperPenMetaData(r);
                    // Only "ans" packages store the response globally.
                    if (DataPackage.Type == "ans")
                        GlobalPaperPenData.SetData(DataPackage.ID, mdTemp);
                    SetRightPageStatus(m_examScore.data.quesType);
                    // "ans" questions get the star view; every other type gets the common view.
                    if (r.data.quesType == "ans")
                        UpdateANSFinalSource(ref mdTemp);
                    else
                        UpdateCommonFinalSource(ref mdTemp);
                }
                else
                {
                    // Each failure adds one and calls again, and the call that finds 3 resets the
                    // counter and stops, so at most three requests go out.
                    nLoopCount++;
                    GotStudentAns();
                }
                
            });
        }

        /// <summary>
        /// Builds the final grid for "ans" questions from the score response, giving every entry a
        /// card and letting UpdateStarItem set each card's star state.
        /// </summary>
        private void UpdateANSFinalSource(ref PaperPenMetaData md)
        {
            var ret = md.raw_data;
            // The result card update is queued before the grid is built.
            ShowResultCard(ret.data.submitcount, ret.data.usertotal, ret.data.duration);
            this.Dispatcher.Invoke(new Action(() =>
            {
                

                ViewGrid.RowDefinitions.Clear();
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });

                int row = 1;
                int col = 0;
                int nStudentCount = 0;
                string status = "";

                var list = ret.data.list;
                // Unlike the answering grid, every list entry gets a card here.
                nTotalCount = list.Count;
                ShowCompare();

                for (int i = 0; i < list.Count; i++)
                {
                    // Scores are stored out of 100, with 20 points per star: "60" shows 3 stars.
                    // Status "0" with score 0 is treated as uploaded but not yet starred.
                    double score = double.Parse(list[i].score) / 20;
                    int nStarType = 0;
                    if (list[i].status == "0")
                    {
                        // A status "0" entry with a score keeps type 0 and shows its stars: "80"
                        // gives 4.
                        if (score == 0)
                            nStarType = 1;
                    }
                    else
                    {
                        // Entries with any other status count as not uploaded.
                        nStarType = 2;
                    }
                    var model = new PaperPenModel();
                    model.Index = nStudentCount;
                    model.Uid = list[i].uid;
                    model.Nicename = list[i].nicename;
                    if (!drawitem.m_stuModel.ContainsKey(model.Uid))
                    {
                        drawitem.m_stuModel.Add(model.Uid, model);
                    }
                    else
                    {
                        drawitem.m_stuModel[model.Uid] = model;
                    }

                    var uc_cardDraw = new AnswerDrawControl();
                    uc_cardDraw.GetDataPack(DataPackage);
                    ViewGrid.Children.Add(uc_cardDraw);
                    Grid.SetRow(uc_cardDraw, row);
                    Grid.SetColumn(uc_cardDraw, col);
                    if (!drawitem.answerDic.ContainsKey(list[i].uid))
                    {
                        drawitem.answerDic.Add(list[i].uid, uc_cardDraw);
                    }
                    else
                        drawitem.answerDic[list[i].uid] = uc_cardDraw;
                    if (!drawitem.m_modelControl.ContainsKey(nStudentCount))
                    {
                        drawitem.m_modelControl.Add(nStudentCount, uc_cardDraw);
                    }
                    else
                    {
                        drawitem.m_modelControl[nStudentCount] = uc_cardDraw;
                    }
                    nStudentCount++;
                    uc_cardDraw.DataContext = model;
                    uc_cardDraw.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                    uc_cardDraw.MouseMove += new MouseEventHandler(ControlMouseMove);
                    uc_cardDraw.MouseLeave += new MouseEventHandler(ControlMouseLeave);
                    uc_cardDraw.SubmitState.Visibility = Visibility.Visible;
                    uc_cardDraw.TakeTime.Visibility = Visibility.Collapsed;
                    uc_cardDraw.Rec.Visibility = Visibility.Collapsed;
                    // Only status "0" entries load handwriting; the rest keep the card's default
                    // page.
                    if (list[i].status == "0")
                    {
                        uc_cardDraw.A4Border.Background = new SolidColorBrush(Color.FromRgb(234, 236, 240));
                        DrawByPoints(list[i].uid, uc_cardDraw);
                    }

                    if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2)
                    {
                        if (nStudentCount % 2 == 0)
                        {
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                        }                        
                        col = 0;
                        row += 2;
                    }
                    else
                        col+= 2;
                    // Runs after the card is in m_modelControl, because UpdateStarItem finds the
                    // card by the model's Index.
                    UpdateStarItem(list[i], status, nStarType, score, false);
                }
                double actualHei = (nStudentCount / 2 + 2) * dOneLineHeight;
                ViewCanvas.Height = actualHei;
                ViewGrid.Height = actualHei;

                // Redraws the remembered student, but only when the item is in state 0.
                ShowStudentAns();
            }));
        }

        /// <summary>
        /// Once uidPoint has entries, only those students are fetched. Other cards get a white
        /// background and no request. HandwriteLoadDic is 1 while loading and 0 once loaded.
        /// Compare mode offers checkboxes only at 0.
        /// </summary>
        private void DrawByPoints(string uid,AnswerDrawControl con,int correctStatus = 0)
        {
            if (uid == null || con == null) return;
            // Example: if uidPoint holds A and B, card C turns white and sends no request.
            if(uidPoint.Count>0 && !uidPoint.ContainsKey(uid))
            {
                con.A4Border.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                return;
            }
            // Marked as loading before the request, so compare mode skips the card in the
            // meantime.
            if(!HandwriteLoadDic.ContainsKey(uid))
            {
                HandwriteLoadDic.Add(uid, 1);//进来就绘制手势

            }
           
            // One request per student for the stored answer strokes.
            ProtocolStuscore ps = new ProtocolStuscore(DataPackage.AnsID, uid);
    
            ps.SendAsync((int s, int j, object ret1) =>
            {
                // Both outcomes are handled on the UI thread.
                Dispatcher.InvokeAsync(() =>
                {
                    if (s == 0 && j == 0)
                    {
                        if (HandwriteLoadDic.ContainsKey(uid))
                        {
                            HandwriteLoadDic[uid] = 0;
                        }
                        if (bClickCompare)
                        {
                            con.chkBtn.Checked -= Btn_Checked;
                            con.chkBtn.Checked += Btn_Checked;
                            con.chkBtn.Unchecked -= Btn_UnChecked;
                            con.chkBtn.Unchecked += Btn_UnChecked;
                            con.chkBtn.Visibility = Visibility.Visible;
                        }
                        var r1 = ret1 as RetStuscore;
                        string strPointData = r1.data.point_data;
                        con.A4Border.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                        if (!string.IsNullOrEmpty(strPointData))
                        {
                            var point = Tool.ConvertStringToRobotPoint(ref strPointData);
                            // Kept on the card for the full-screen trail window.
                            con.processPoints = point;
                            if (point.Count < 1) return;
                            // Only the last list is drawn; the whole list is kept and re-queued.
                            List<RobotPoint> lpr = point[point.Count - 1] as List<RobotPoint>;
                           
                            if (lpr != null)
                            {
                                con.A4Border.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                                con.DrawPoints(uid, lpr);
                            }
                            // Strokes are re-queued only when resuming in status 2; in other
                            // statuses the change is only logged.
                            if (bLastException)
                            {                                
                                if(int.Parse(DataPackage.Status) == 2)
                                {
                                    RegResult b = new RegResult(DataPackage.AnsID, uid, point);
                                    CmdMessagePack msg = new CmdMessagePack(GetType(), null, "", b);
                                    PackPointTool.Enqueue(DataPackage.AnsID, msg);
                                }
                                else
                                {
                                    logHelper.Info(GetType(), "Drawpoint状态改变:" + DataPackage.Status);
                                }
                                
                            }
                        }
                    }
                    else
                    {
                        logHelper.Info(GetType(), "上次有异常时，绘制的学生id:" + uid);
                        // Failed fetches are queued for TryAgain rather than retried here.
                        PaperPenTool.AddRequestList(DataPackage.AnsID, ps);
                    }

                });

            });

        }

        /// <summary>
        /// Builds the final grid for every question type other than "ans". Each entry gets a card,
        /// and only status "0" entries load handwriting.
        /// </summary>
        private void UpdateCommonFinalSource(ref PaperPenMetaData md)
        {
            var ret = md.raw_data;
            var list = ret.data.list;
            nTotalCount = list.Count;
            ShowCompare();
            ShowResultCard(ret.data.submitcount, ret.data.usertotal, ret.data.duration);
            int nStuCount = 0;
            this.Dispatcher.Invoke(new Action(() =>
            {
                ViewGrid.RowDefinitions.Clear();
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });


                int row = 1;
                int col = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    var model = new PaperPenModel();
                    model.Index = nStuCount;
                    model.Uid = list[i].uid;
                    model.Nicename = list[i].nicename;

                    if (!drawitem.m_stuModel.ContainsKey(model.Uid))
                    {
                        drawitem.m_stuModel.Add(model.Uid, model);
                    }
                    else
                    {
                        drawitem.m_stuModel[model.Uid] = model;
                    }

                    if (list[i].status == "0")
                    {
                        // Biz "336" shows the collected state; other packages show the graded
                        // state.
                        if (DataPackage.Biz == "336")
                            model.Statu_type = PENSTATU_TYPE.Pulled;
                        else
                            model.Statu_type = PENSTATU_TYPE.Corrected;
                    }
                    else
                    {
                        // Any status other than "0" counts as unanswered in the final view.
                        model.Statu_type = PENSTATU_TYPE.NoAnswer;
                    }

                    var uc_cardDraw = new AnswerDrawControl();
                    uc_cardDraw.GetDataPack(DataPackage);
                    ViewGrid.Children.Add(uc_cardDraw);
                    Grid.SetRow(uc_cardDraw, row);
                    Grid.SetColumn(uc_cardDraw, col);
                    if (!drawitem.answerDic.ContainsKey(list[i].uid))
                    {
                        drawitem.answerDic.Add(list[i].uid, uc_cardDraw);
                    }
                    else
                        drawitem.answerDic[list[i].uid] = uc_cardDraw;

                    if (!drawitem.m_modelControl.ContainsKey(nStuCount))
                    {
                        drawitem.m_modelControl.Add(nStuCount, uc_cardDraw);
                    }
                    else
                    {
                        drawitem.m_modelControl[nStuCount] = uc_cardDraw;
                    }
                    nStuCount++;
                    uc_cardDraw.DataContext = model;
                    uc_cardDraw.MouseDown += new MouseButtonEventHandler(ControlMouseDown);
                    uc_cardDraw.MouseMove += new MouseEventHandler(ControlMouseMove);
                    uc_cardDraw.MouseLeave += new MouseEventHandler(ControlMouseLeave);
                    uc_cardDraw.SubmitState.Visibility = Visibility.Visible;
                    uc_cardDraw.TakeTime.Visibility = Visibility.Collapsed;
                    uc_cardDraw.Rec.Visibility = Visibility.Collapsed;
                    // Colours are set before the handwriting starts loading.
                    ModifyBg(uc_cardDraw);
                    if (list[i].status == "0")
                    {
                        uc_cardDraw.A4Border.Background = new SolidColorBrush(Color.FromRgb(234, 236, 240));
                        DrawByPoints(list[i].uid, uc_cardDraw);
                    }

                    if (ViewGrid.ColumnDefinitions.Count == 3 && col == 2)
                    {
                        if (nStuCount % 2 == 0)
                        {
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowSplit) });
                            ViewGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dRowHeight) });
                        }
                        
                        col = 0;
                        row += 2;
                    }
                    else
                        col+= 2;
                }
                double actualHei = (nStuCount / 2 + 2) * dOneLineHeight;
                ViewCanvas.Height = actualHei;
                ViewGrid.Height = actualHei;

                ShowStudentAns();
            }));
        }

        /// <summary>
        /// Shows the right-panel canvas that matches the package status. Status 1 and any other
        /// value change nothing.
        /// </summary>
        private void SetRightPageStatus(string quesType)
        {
            // Runs synchronously; the nested InvokeAsync calls run after this returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Status 4 shows the finished canvas, plus the score switch for Biz "336".
                if (int.Parse(DataPackage.Status) == 4)
                {
                    correctCanvas.Visibility = Visibility.Hidden;
                    correctFinishCanvas.Visibility = Visibility.Visible;
                    finishTip.Text = "收取完成";
                    if(DataPackage.Biz == "336")
                    {
                        switchScore.Visibility = Visibility.Visible;
                    }
                }
                else if (int.Parse(DataPackage.Status) == 3)
                {
                    // Status 3 swaps the answering text for the finished text.
                    textFinish.Visibility = Visibility.Visible;
                    texting.Visibility = Visibility.Hidden;
                    if(DataPackage.Biz == "336" || DataPackage.Type == "ans")
                    {
                        netErrorCanvas.Visibility = Visibility.Hidden;
                        correctCanvas.Visibility = Visibility.Hidden;
                        finishTip.Text = "收取完成";
                        correctFinishCanvas.Visibility = Visibility.Visible;
                        if (DataPackage.Biz == "336")
                        {
                            // "336" packages then switch to the grading view with the counters at
                            // 0.
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                continueCanvas.Visibility = Visibility.Hidden;
                                correctCanvas.Visibility = Visibility.Hidden;
                                writeingCorrect.Visibility = Visibility.Visible;
                                correctTip.Text = "批阅中";
                                correctNum.Text = "0";
                                correctTotalNum.Text = nTotalCount.ToString();
                                Num.Text = "0";
                                TotalNum.Text = nTotalCount.ToString();
                            });
                        }

                    }
                    else
                    {
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            continueCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Visible;
                            correctTip.Text = "批阅中";
                            correctNum.Text = "0";
                            correctTotalNum.Text = nTotalCount.ToString();
                            Num.Text = "0";
                            TotalNum.Text = nTotalCount.ToString();
                        });
                    }

                }
                else if (int.Parse(DataPackage.Status) == 2)
                {
                    // Status 2 shows the collecting or grading progress view with the counters at
                    // 0.
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        textFinish.Visibility = Visibility.Visible;
                        texting.Visibility = Visibility.Hidden;
                        if(DataPackage.Biz == "336" || DataPackage.Type == "ans")
                        {
                            continueCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Visible;
                            correctTip.Text = "收取中";
                            correctNum.Text = "0";
                            correctTotalNum.Text = nTotalCount.ToString();
                        }
                        else
                        {
                            continueCanvas.Visibility = Visibility.Hidden;
                            correctCanvas.Visibility = Visibility.Visible;
                            correctTip.Text = "批阅中";
                            correctNum.Text = "0";
                            correctTotalNum.Text = nTotalCount.ToString();
                            Num.Text = "0";
                            TotalNum.Text = nTotalCount.ToString();
                        }
                        
                    });
                }
            }));
        }

        /// <summary>
        /// -1 means no selection. The range check assumes m_modelControl keys run from 0 to Count −
        /// 1. The page changes only while the star popup is hidden, so an open popup keeps its
        /// page.
        /// </summary>
        private void ShowStudentAns(int index,double zoom = 100)
        {
            if (index == -1)
                return;

            // Highlights by child position before the range check.
            ChangeSelectBorderColor(index);
            // Example: with 6 cards, indexes 0 to 5 load a page, while 6 only clears every
            // highlight.
            if (index >= 0 && index < drawitem.m_modelControl.Count)
            {
                var data = drawitem.m_modelControl[index].DataContext as PaperPenModel;
                nCurrentSelectItem = index;

                var webBrowser = (CefSharp.Wpf.ChromiumWebBrowser)Tool.FindBroswerByName(grid, "webBrowser");
                if (DataPackage != null && DataPackage.AnsID != null && webBrowser != null)
                {
                    // Remembered so that ShowStudentAns(zoom) can redraw this student later.
                    strSelStuId = data.Uid;
                    if(judgeview.Visibility != Visibility.Visible)
                    {
                        string url = UrlList.GetH5StudentResult(DataPackage.AnsID, data.Uid, zoom);
                        webBrowser.Address = url;
                        ShadeMaskTool.SaveHandWrite(DataPackage.AnsID, m_lastAddress, url, ref ParentWindow.windowInkcanvas);
                        m_lastAddress = url;
                    }                    
                    // Left and right button state for this position among all cards.
                    var tuple = Tool.GetLeftRightBtnStatus(true, index, drawitem.m_modelControl.Count);
                    ChangeBarStyle(ref tuple, drawitem.m_modelControl.Count);
                }
            }
        }

        /// <summary>
        /// duration is parsed as seconds. The card switches to completion counts and the average
        /// time.
        /// </summary>
        private void ShowResultCard(string SubmitCount, string TotalCount, string duration)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                textFinish.Visibility = Visibility.Hidden;
                texting.Visibility = Visibility.Visible;
                runTip.Text = "平均用时";
                textingNumber.Text = SubmitCount + "/" + TotalCount;
                // duration must parse as a number, or double.Parse throws here.
                textingTime.Text = Tool.ParseSecondToTimeString(double.Parse(duration));

                submitTip.Text = "完成人数";
            });
        }

        /// <summary>
        /// -1 clears the highlight from every card.
        /// </summary>
        public void ChangeSelectBorderColor(int nSelectIndex)
        {
            // The position is counted over the children, so it matches Index while
            // UpdateControlSort keeps the two aligned.
            int nCount = 0;
            foreach (var iObj in ViewGrid.Children)
            {
                // Every child must be a card, since the cast result is used without a null check.
                var con = iObj as AnswerDrawControl;
                if (nCount == nSelectIndex)
                {
                    con.stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(158, 199, 255));
                    con.stuGrid.Background = new SolidColorBrush(Color.FromRgb(239, 246, 255));
                }
                else
                {
                    con.stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(234, 243, 255));
                    con.stuGrid.Background = new SolidColorBrush(Color.FromRgb(247, 250, 254));
                }
                nCount++;
            }
        }

        public void ChangeBarStyle(ref Tuple<bool, int, int> tuple, int nCount)
        {
            // The bar depends on whether the wide page is open.
            ParentWindow.ChangeBar(IsMax, nCount);
            ParentWindow.controlBar.ShowLeftRightBtn(ref tuple);
        }

        #region 收取完成的
        /// <summary>
        /// 查看所有作答界面
        /// </summary>
        public void CallReturnToMainPage(double zoom = 100)
        {
            // Returns the browser to the page for the whole question.
            ShowResultURL(DataPackage.AnsID, zoom);
        }

        /// <summary>
        /// 显示下一个学生作答界面
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, int, int> CallNextStudent(double zoom = 100)
        {
            // Navigation is bounded by m_examScore, so a score response must have loaded first.
            if (nCurrentSelectItem + 1 >= m_examScore.data.list.Count)
                return Tool.GetLeftRightBtnStatus(false, -1, -1);
            else
            {
                // Example: with 5 entries, position 3 moves to 4; at 4 the call returns the
                // disabled state instead.
                nCurrentSelectItem++;
                ShowStudentAns(nCurrentSelectItem, zoom);

                return Tool.GetLeftRightBtnStatus(true,
                    nCurrentSelectItem, m_examScore.data.list.Count);
            }
        }

        /// <summary>
        /// 显示上一个学生作答界面
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, int, int> CallPreStudent(double zoom = 100)
        {
            // Moving before the first card returns the disabled state and leaves the selection
            // unchanged.
            if (nCurrentSelectItem - 1 < 0)
                return Tool.GetLeftRightBtnStatus(false, -1, -1);
            else
            {
                // Example: position 2 moves to 1; at 0 the call returns the disabled state
                // instead.
                nCurrentSelectItem--;
                ShowStudentAns(nCurrentSelectItem, zoom);

                return Tool.GetLeftRightBtnStatus(true,
                    nCurrentSelectItem, m_examScore.data.list.Count);
            }
        }

        /// <summary>
        /// The current selection is saved only in status 4, keeping the stored page type.
        /// </summary>
        public void CallSaveGlobalData()
        {
            if(DataPackage.Status == "4")
            {
                // Built from the last score response and the current position.
                var curdata = new PaperPenMetaData(m_examScore, nCurrentSelectItem);
                var cdata = GlobalPaperPenData.GetData(DataPackage.ID);
                if (cdata != null && curdata != null)
                {
                    // The new metadata keeps the page type already stored.
                    curdata.PageType = cdata.PageType;
                    GlobalPaperPenData.SetData(DataPackage.ID, curdata);
                }
            }          
        }
        #endregion
        /// <summary>
        /// Close releases each timer, so they cannot be restarted afterwards.
        /// </summary>
        public void UserControl_Unloaded()
        {
            timer.Stop();
            timer.Close();
            timerCmj.Stop();
            timerCmj.Close();
            correcttimer.Stop();
            correcttimer.Close();
            gettimer.Stop();
            gettimer.Close();
            timerSubmit.Stop();
            timerSubmit.Close();
            // Drops every messenger registration for this control.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// CLOCK is registered on every load and unregistered on unload. The first load scales the
        /// 1920x1080 layout. Later loads only run WebScale: status 1 opens the wide page, while
        /// later statuses restore the card view.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<CmdMessagePack>(this, "CLOCK", (pack) =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    StartDrawRealTimePoint(pack.msg.ToString());
                });
            });

            // The control fills the screen.
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.Width = SystemParameters.PrimaryScreenWidth;
            dDeviceHeith = SystemParameters.PrimaryScreenHeight - 56;
            dDeviceWidth = SystemParameters.PrimaryScreenWidth;
            // Later loads only toggle the wide page.
            if (bLoad)
            {
                Action action = new Action(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // The 100 ms sleep runs inside Invoke, on the UI thread.
                        System.Threading.Thread.Sleep(100);
                        // Below status 2 the flag is cleared, so WebScale widens the page; from
                        // status 2 it is set, so WebScale restores the normal width.
                        if (int.Parse(DataPackage.Status) < 2 )
                        {
                            IsMax = false;
                           
                        }
                        else
                        {
                            IsMax = true;
                        }
                        WebScale();

                    }));
                });
                Task t = new Task(action);
                t.Start();
            }
            else
            {
                bLoad = true;
                // Design sizes for 1920x1080: 32 px gaps, 284 px card columns and 98 px card rows.
                dRowSplit = 32;
                dColSplit = 32;
                dColWidth = 284;
                dRowHeight = 98;
                // Heights scale by dDeviceHeith / 1080, which is 1024 / 1080 ≈ 0.948 on a
                // 1920x1080 screen.
                submitBorder.Height *= dDeviceHeith / 1080;
                leftborder.Height = leftborder.Height * dDeviceHeith / 1080;
                noSubmitpanel.Height *= dDeviceHeith / 1080;
                // The gap column scales with height, while the gap row scales with width below.
                dColSplit *= dDeviceHeith / 1080;
                // On a 1366x768 screen, dDeviceHeith is 712 and rows are fixed at 75. dRowSplit is
                // about 22.8, dColWidth about 202.1, dColSplit about 21.1 and dOneLineHeight about
                // 97.8.
                if (dDeviceWidth <= 1366)
                {
                    dRowHeight = 75;
                }
                else
                {
                    // On 1920x1080 this gives 98 × 1024 / 1080 ≈ 92.9, so with the 32 px gap row
                    // one line is about 124.9.
                    dRowHeight *= dDeviceHeith / 1080;
                }

                dRowSplit *= dDeviceWidth / 1920;
                dColWidth *= dDeviceWidth / 1920;

                leftborder.Width = leftborder.Width * dDeviceWidth / 1920;

                submitBorder.Width *= dDeviceWidth / 1920;
                line.Width *= dDeviceWidth / 1920;
                noSubmitpanel.Width *= dDeviceWidth / 1920;
                ViewCanvas.Width *= dDeviceWidth / 1920;
                // The two card columns and the gap column of the card grid.
                cardcol1.Width = new GridLength(dColWidth);
                splitcard.Width = new GridLength(dColSplit);
                cardcol2.Width = new GridLength(dColWidth);


                // A line is one gap row plus one card row; the grid heights use it.
                dOneLineHeight = dRowSplit + dRowHeight;
                
                // On the first load, only statuses below 2 open the wide page.
                Task t = new Task(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        if (int.Parse(DataPackage.Status) < 2)
                        {
                            IsMax = false;
                            WebScale();
                        }
                    }));
                });
                t.Start();
            }
        }

        /// <summary>
        /// Init attaches this to the grandparent's cancelNotify; it leaves compare mode if that
        /// mode is on.
        /// </summary>
        private void CancelNotify()
        {
            if(bClickCompare)
            {
                InitCompareView();
            }
        }
        /// <summary>
        /// Full cleanup happens only in status 4. In other statuses the timers and registrations
        /// stay active while the control is off screen.
        /// </summary>
        private void UserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataPackage != null)
            {
                if (int.Parse(DataPackage.Status) == 4)
                {
                    timer.Stop();
                    timerCmj.Stop();
                    timerSubmit.Stop();
                    correcttimer.Stop();
                    gettimer.Stop();
                    // Drops this question's queued points, submit results and recognition results.
                    PackPointTool.Clear(DataPackage.AnsID);
                    SubmitResultTool.Clear(DataPackage.AnsID);
                    RegResultTool.Clear(DataPackage.AnsID);
                    Messenger.Default.Unregister(this);
                }
            }
            // Collapses the wide page if it is open.
            if (IsMax)
            {
                WebScale();
            }
            if (bClickCompare)
                InitCompareView();
            // CLOCK is dropped in every status.
            Messenger.Default.Unregister<CmdMessagePack>(this, "CLOCK");
        }

        /// <summary>
        /// Resets the selected card's colours and clears the selection.
        /// </summary>
        public void ClearSelStyle()
        {
            if(drawitem.m_modelControl.ContainsKey(nCurrentSelectItem))
            {
                AnswerDrawControl con = null;
                drawitem.m_modelControl.TryGetValue(nCurrentSelectItem, out con);
                if(con != null)
                {
                    con.stuBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(234, 243, 255));
                    con.stuGrid.Background = new SolidColorBrush(Color.FromRgb(247, 250, 254));
                    nCurrentSelectItem = -1;
                    ClearDefSelItem();
                }
                
            }
        }

        public void ClearDefSelItem()
        {
            // With an empty uid, ShowStudentAns(zoom) finds no model and draws nothing.
            strSelStuId = "";
        }

        /// <summary>
        /// Returns to no selection: leaves compare mode and clears every highlight.
        /// </summary>
        public void InitCurrentStata()
        {
            nCurrentSelectItem = -1;
            InitCompareView();
            ChangeSelectBorderColor(-1);
            ClearDefSelItem();
            
        }

        /// <summary>
        /// Picks the student that ShowStudentAns(zoom) will redraw.
        /// </summary>
        public void SetSelStuId(string uid)
        {
            strSelStuId = uid;
        }

        /// <summary>
        /// Width before widening. It stays 0 until the first widen, and the width is not restored
        /// while it is 0.
        /// </summary>
        double minWidth = 0;

        /// <summary>
        /// Toggles between the wide page, which spans both columns above the right panel, and the
        /// normal width. minWidth keeps the normal width so it can be restored.
        /// </summary>
        public void WebScale()
        {
            if (!IsMax)
            {
                // Saves the normal width before the page spans both columns.
                minWidth = leftborder.Width;
                Grid.SetColumn(leftborder, 0);
                Grid.SetColumnSpan(leftborder, 2);
                leftborder.Width = SystemParameters.PrimaryScreenWidth;
                var webBrowser = (CefSharp.Wpf.ChromiumWebBrowser)Tool.FindBroswerByName(grid, "webBrowser");
                if (webBrowser != null)
                    webBrowser.Width = grid.Width;
                // !IsMax is true here, so the parent adds the expand bar for the wide page.
                ParentWindow.AddExpandBar(!IsMax);
                IsMax = true;
                // Z-index 11 puts the page over the right panel; restoring sets it back to 9.
                Panel.SetZIndex(leftborder, 11);
                minIndex.Visibility = Visibility.Collapsed;
                maxLeft.Visibility = Visibility.Visible;
            }
            else
            {
                if (minWidth != 0)
                    leftborder.Width = minWidth;
                Panel.SetZIndex(leftborder, 9);
                Grid.SetColumn(leftborder, 0);
                Grid.SetColumnSpan(leftborder, 1);
                var webBrowser = (CefSharp.Wpf.ChromiumWebBrowser)Tool.FindBroswerByName(grid, "webBrowser");
                if(webBrowser != null)
                webBrowser.Width = grid.Width;
                // !IsMax is false here, for the normal width.
                ParentWindow.AddExpandBar(!IsMax);
                IsMax = false;
                minIndex.Visibility = Visibility.Visible;
                maxLeft.Visibility = Visibility.Collapsed;
            }
        }

        private void scale_MouseLeftButtonDown(object sender, EventArgs e)
        {
            WebScale();
        }

       
        /// <summary>
        /// The result is never negative. 30 students with 12 submitted gives 18, and more entries
        /// than students gives 0.
        /// </summary>
        public int GetNoSubmitCount()
        {
            int num = 0;
            if (drawitem != null)
            {
                if (nTotalCount >= drawitem.submitList.Count)
                {
                    num = (nTotalCount - drawitem.submitList.Count);
                }
            }
            return num;
        }

        /// <summary>
        /// Swaps in the ColumnResult page and then sets the control bar's style value.
        /// </summary>
        private void Switch_Result(object sender, MouseButtonEventArgs e)
        {
            ShowColumnResult();
            ParentWindow.controlBar.Styletype = 15457u;
        }

        /// <summary>
        /// Collapses the wide page only if it is open.
        /// </summary>
        private void Switch2MinWin()
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                if (IsMax)
                {
                    WebScale();
                }
            });
        }
    }
}
