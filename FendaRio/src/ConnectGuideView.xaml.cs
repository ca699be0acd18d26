/*
 * Guides a teacher through pairing handwriting pads with the students of a class, and saves the
 * pairing. A caller sets classId, studentList and totalCount, then calls StartSQL to open the
 * class database and learn whether any pairing is stored, then calls Mapping. With no stored rows
 * the window waits on its first panel until the teacher confirms the pads are on; otherwise stored
 * pairings are restored at once. StartMapping fills the shared RbControlManager singleton, and a
 * one-second timer watches its dicMappingRef count to drive the progress panels. MappingFinish
 * writes first-time pairs to SQLite and broadcasts the full map through the MVVM Light messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Concurrent;
using FendaRio.PaperPen;
using FendaRio.Protocol;

namespace FendaRio
{
    /// <summary>
    /// ConnectGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectGuideView : Window
    {
        /// <summary>
        /// One SQLite connection is shared by StartSQL, the restore path of StartMapping and
        /// MappingFinish, so StartSQL must run first to open the class file.
        /// </summary>
        private Common.SQLiteData SQL = new Common.SQLiteData();
        /// <summary>
        /// StartSQL sets this to true when the mapping table is empty. It selects the first-time
        /// path in Mapping, the progress logic in updatingMappingStatus, the database write in
        /// MappingFinish and the close prompt in window_Closing.
        /// </summary>
        public bool isFirstMapping { get; set; }
        public string classId { get; set; }
        /// <summary>
        /// StartMapping hands this same list object to RbControlManager, so first-time pairing
        /// removes paired students from this list as well.
        /// </summary>
        public List<studentInfo> studentList { get; set; }
        /// <summary>
        /// This is the target for first-time pairing: progress is complete once dicMappingRef holds
        /// at least this many entries. The caller sets it separately from studentList.
        /// </summary>
        public int totalCount { get; set; }
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, which is why every UI change in
        /// updatingMappingStatus goes through the Dispatcher.
        /// </summary>
        public System.Timers.Timer timerCheckMappingStatus = new System.Timers.Timer();
        /// <summary>
        /// Counts consecutive ticks in which the paired count did not grow; at 10 ticks, about ten
        /// seconds, the failure message is shown.
        /// </summary>
        private int timeoutCount = 0;
        /// <summary>
        /// In first-time mode this holds the paired count seen at the last tick that made progress.
        /// In restore mode it is reused as a tick counter that ends the check on the fourth tick.
        /// </summary>
        private int lastMappingCount = 0;
        private bool isStatusLock = false;  // 点击暂停匹配时停止状态切换
        private int nCurCount = 0;
        /// <summary>
        /// Set before every intentional Close, so window_Closing does not prompt again.
        /// </summary>
        private bool NormalClose = false;

        public ConnectGuideView()
        {
            InitializeComponent();
            Connect_guide_first.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The button's caption is the wizard state: confirming the pads are on starts pairing,
        /// pausing asks for confirmation, and finishing saves and closes.
        /// </summary>
        private void sureBtn_Click(object sender, RoutedEventArgs e)
        {
            string doCommand = sureBtn.Content.ToString();

            if (doCommand == "确认已开启")
            {
                WindowClose.Visibility = Visibility.Visible;
                Connect_guide_first.Visibility = Visibility.Hidden;
                Connect_guide_second.Visibility = Visibility.Visible;

                // Shows 0/N using the full list size, before StartMapping starts removing paired
                // students from the shared list.
                processText.Text = "0" + "/" + studentList.Count();
                probar.Minimum = 0;
                probar.Maximum = studentList.Count();

                sureBtn.Visibility = Visibility.Hidden;

                StartMapping(true);
            }
            else if (doCommand == "暂停匹配")
            {
                RbControlManager rbManger = RbControlManager.CreateInstance();
                // Blocks the progress branch of updatingMappingStatus while the dialog is open, so
                // the pause button and the red message are not replaced underneath it.
                isStatusLock = true;
                // The remaining count is totalCount minus the paired entries; for example, 40
                // students with 37 paired reads 3.
                MessageBoxResult result = views.WelnetorMessageBox.ShowMessage( "还有" + (totalCount - rbManger.dicMappingRef.Count()) + "名学生待匹配，暂停匹配后，您可以在 “学生名单-未匹配”中手动进行匹配。", "确认", "取消", (int)Common.MESSAGE_TYPE.INFORMATION,"确认暂停匹配？");
                // The message box is not modal, so the teacher's choice arrives later through this
                // callback rather than through the returned result.
                views.WelnetorMessageBox.welnetorBox.GetResult = delegate()
                {
                    if (views.WelnetorMessageBox.GetStatus() == MessageBoxResult.OK)
                    {
                        Connect_guide_second.Visibility = Visibility.Hidden;
                        Connect_guide_third.Visibility = Visibility.Visible;
                        WindowClose.Visibility = Visibility.Visible;
                        sureBtn.Visibility = Visibility.Visible;
                        sureBtn.Content = "完成";
                    }
                    else
                    {
                        // Resuming restarts the ten-tick timeout window and unlocks progress
                        // updates. lastMappingCount is left as it was, so the next growth in the
                        // count redraws the bar.
                        timeoutCount = 0;
                        loading.Visibility = Visibility.Visible;
                        imgicon.Visibility = Visibility.Hidden;
                        connectTip.Text = "正在匹配手写板";
                        connectTip.Foreground = Common.Tool.GetColorByHex("#666666");
                        sureBtn.Visibility = Visibility.Hidden;
                        isStatusLock = false;
                    }
                };
            }
            else if (doCommand == "完成")
            {
                // Saves and broadcasts the mapping before closing; NormalClose keeps
                // window_Closing from prompting.
                MappingFinish();

                NormalClose = true;
                this.Close();
            }
        }

        // 进行匹配
        public void Mapping()
        {
            RbControlManager mappingManager = RbControlManager.CreateInstance();
            
            // isFirstMapping comes from StartSQL, which must run first. Restore mode pairs
            // immediately; first-time mode only shows the first panel and waits for sureBtn.
            if (!isFirstMapping)
            {
                mappingManager.IsSelectMap = true;
                StartMapping(false);

            }
            else
            {
                mappingManager.IsSelectMap = false;
                Connect_guide_first.Visibility = Visibility.Visible;
            }
        }

        // 开始SQL 操作
        public int StartSQL()
        {
            // Each class has its own database file, named after classId.
            string fileName = classId + ".db";
            SQL.OpenSQLite(fileName);
            SQL.CreateTable(Common.StoreType.MAPPING_TYPE);
            int count = SQL.Name_CountTable();
            // A count of 0 means the class has never been paired, so first-time pairing is chosen.
            isFirstMapping = count > 0 ? false : true;
            return count;
        }

        /// <summary>
        /// Called at the end of both StartMapping paths. The timer keeps running until
        /// updatingMappingStatus or window_Closing stops it.
        /// </summary>
        private void InitMappingCheckTimer()
        {
            timerCheckMappingStatus.Interval = 1000;//执行间隔时间(单位为毫秒)
            timerCheckMappingStatus.Elapsed += new System.Timers.ElapsedEventHandler(timersTimer_Elapsed);
            timerCheckMappingStatus.Enabled = true;
        }
        private void timersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            updatingMappingStatus();
        }
        /// <summary>
        /// Runs once a second on the timer thread. First-time mode compares the paired count with
        /// totalCount and with the last tick; restore mode only counts ticks and then finishes.
        /// </summary>
        private void updatingMappingStatus()
        {
            RbControlManager mappingManager = RbControlManager.CreateInstance();
            if (isFirstMapping)
            {
                int cur = mappingManager.dicMappingRef.Count();
                // Once any pad is paired, the close icon is hidden on the first and second panels;
                // on the final panel it stays.
                if (cur >= 1)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        if (WindowClose.Visibility == Visibility.Visible
                            && Connect_guide_third.Visibility != Visibility.Visible)
                        {
                            WindowClose.Visibility = Visibility.Hidden;
                        }
                    });
                }

                // When every student is paired, the window shows success, stops polling, and then
                // switches to the final panel.
                if (cur >= totalCount)
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        this.probar.Value = cur;
                        this.processText.Text = (cur) + "/" + this.totalCount;
                        this.loading.Visibility = Visibility.Hidden;
                        this.imgicon.Visibility = Visibility.Visible;
                        this.imgicon.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Mapping/成功图标_小.png", UriKind.RelativeOrAbsolute));
                        this.connectTip.Text = "匹配完成";
                        this.connectTip.Foreground = Common.Tool.GetColorByHex("#666666");
                        timerCheckMappingStatus.Stop();
                        // The one-second delay runs on a separate task so the UI thread is not
                        // blocked and the success icon stays visible. The panel switch is
                        // marshalled back through the Dispatcher.
                        Task t = new Task(new Action(() =>
                        {
                            System.Threading.Thread.Sleep(1000);
                            this.Dispatcher.InvokeAsync(() =>
                            {

                                this.Connect_guide_second.Visibility = Visibility.Hidden;
                                this.Connect_guide_third.Visibility = Visibility.Visible;
                                this.WindowClose.Visibility = Visibility.Visible;
                                this.sureBtn.Visibility = Visibility.Visible;
                                this.sureBtn.Content = "完成";
                            });
                        }));
                        t.Start();
                    });
                }
                else
                {
                    if (lastMappingCount == cur)
                    {
                        timeoutCount += 1;

                        // timeoutCount keeps growing past 10, so once progress stalls the error
                        // state is reapplied on every further tick until the count grows again.
                        if (timeoutCount >= 10)
                        {
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                this.loading.Visibility = Visibility.Hidden;
                                this.imgicon.Visibility = Visibility.Visible;
                                this.imgicon.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/version/错误图标.png", UriKind.RelativeOrAbsolute));
                                this.connectTip.Text = "未检测到足够的手写板，请确认所有手写板已开启";
                                this.connectTip.Foreground = Common.Tool.GetColorByHex("#FB5054");
                                this.nCurCount = cur;

                                if (this.Connect_guide_second.Visibility == Visibility.Visible)
                                {
                                    // The pause option is offered only when at least one pad is
                                    // paired. With none paired, sureBtn stays hidden and the close
                                    // icon is the only way out.
                                    if (cur >= 1)
                                    {
                                        this.sureBtn.Visibility = Visibility.Visible;
                                        this.sureBtn.Content = "暂停匹配";
                                        this.WindowClose.Visibility = Visibility.Hidden;
                                    }
                                }
                            });
                        }
                    }
                    else if (cur > lastMappingCount)
                    {
                        if (isStatusLock)
                            return;

                        timeoutCount = 0;
                        lastMappingCount = cur;
                        this.Dispatcher.InvokeAsync(() =>
                        {
                            this.probar.Value = cur;
                            this.processText.Text = (cur) + "/" + totalCount;
                            if (this.Connect_guide_second.Visibility == Visibility.Visible)
                            {
                                this.loading.Visibility = Visibility.Visible;
                                this.imgicon.Visibility = Visibility.Hidden;
                                this.connectTip.Text = "正在匹配手写板";
                                this.connectTip.Foreground = Common.Tool.GetColorByHex("#666666");
                                this.sureBtn.Visibility = Visibility.Hidden;
                            }
                        });
                    }
                }
            }
            else
            {
                
                // In restore mode, ticks 1 to 3 raise the counter to 3, and the fourth tick, about
                // four seconds after start, stops the timer and finishes. MappingFinish is
                // therefore called from the timer thread here.
                if (lastMappingCount >= 3)
                {    
                    timerCheckMappingStatus.Stop();
                    MappingFinish();
                }
                else
                {
                    lastMappingCount++;
                }
            }
        }

        /// <summary>
        /// Spins the loading image endlessly: the animation goes from 0 to 360 degrees over 2
        /// seconds at SpeedRatio 2, which gives one turn per second.
        /// </summary>
        public void animations()
        {
            Storyboard story = new Storyboard();
            DoubleAnimation spin = new DoubleAnimation();


            RotateTransform rotate = new RotateTransform();
            // Rotates around the element's centre, which requires loading to have an explicit
            // Width and Height.
            rotate.CenterX = loading.Width / 2;
            rotate.CenterY = loading.Height / 2;
            loading.RenderTransform = rotate;

            story.RepeatBehavior = RepeatBehavior.Forever;
            story.SpeedRatio = 2;
            spin.From = 0;
            spin.To = 360;
            spin.Duration = new Duration(new TimeSpan(0, 0, 2));

            Storyboard.SetTarget(spin, loading);
            Storyboard.SetTargetProperty(spin, new PropertyPath("RenderTransform.Angle"));

            story.Children.Add(spin);


            story.Begin(loading);
        }

        /// <summary>
        /// Returns true when the student's name also belongs to another uid, either in studentList
        /// or among entries already in dicMappingRef. Callers then label the pad with userid minus
        /// its first two characters. For example, two students with the same name get pads labelled
        /// by userid.
        /// </summary>
        private bool IsOverName(RbControlManager mappingManager, mappingInfo mapInfo)
        {
            bool bOver = false;

            int studentListCount = studentList.Count;
            for (int i = 0; i < studentListCount; i++)
            {
                studentInfo student = studentList[i];
                // The student being checked is skipped by uid, because during first-time pairing
                // they are still in the list.
                if (student.uid.ToString() != mapInfo.uid)
                {
                    if (student.username == mapInfo.username)
                    {
                        bOver = true;
                        break;
                    }
                }
            }

            // The values are copied first, so the scan runs over a snapshot of the dictionary.
            List<mappingInfo> listInfo = new List<mappingInfo>(mappingManager.dicMappingRef.Values);
            int listInfoCount = listInfo.Count;

            for (int j = 0; j < listInfoCount; j++)
            {
                mappingInfo info = listInfo[j];
                if (mapInfo.username == info.username && mapInfo.uid != info.uid)
                {
                    bOver = true;
                    break;
                }
            }

            return bOver;
        }

        // 开始匹配
        private void StartMapping(bool isFirst)
        {
            RbControlManager mappingManager = RbControlManager.CreateInstance();
            mappingManager.studentList = studentList;

            if (isFirst)
            {
                Common.logHelper.Info(GetType(), "开始首次匹配");
                mappingManager.isFirst = isFirst;
                animations();
                mappingManager.IsSelectMap = true;

                // Free pads are handed out in order. Each pass takes the first unpaired MAC and
                // the first remaining student, records the pair under the student's uid, names the
                // pad, and removes both heads, until either list is empty.
                while (mappingManager.unMappingMacList.Count() != 0
                    && mappingManager.studentList.Count() != 0)
                {
                    bool lockFlag = false;
                    try
                    {
                        // Locks the shared student list for one pairing at a time.
                        System.Threading.Monitor.Enter(mappingManager.studentList, ref lockFlag);
                        string macStr = mappingManager.unMappingMacList[0];
                        studentInfo stuInfo = mappingManager.studentList[0];

                        FendaRio.PaperPen.mappingInfo mapInfo = mappingInfo.Paired(stuInfo, macStr);

                        mappingManager.dicMappingRef[mapInfo.uid] = mapInfo;

                        // When the name is not unique, the pad shows userid without its first two
                        // characters, which requires userid to be at least two characters long.
                        if (IsOverName(mappingManager, mapInfo))
                            mappingManager.SetDeviceName(macStr, mapInfo.userid.Substring(2));
                        else
                            mappingManager.SetDeviceName(macStr, mapInfo.username);

                        mappingManager.studentList.Remove(stuInfo);
                        mappingManager.unMappingMacList.Remove(macStr);
                        mappingManager.CreateDrawMap(macStr, mapInfo.uid);
                    }
                    finally
                    {
                        if (lockFlag)
                            System.Threading.Monitor.Exit(mappingManager.studentList);
                    }
                }

                // Completion is judged by the timer from dicMappingRef's count, not by this loop
                // ending. If the pads ran out first, the count stays below totalCount until it
                // grows.
                InitMappingCheckTimer();
            }
            else
            {
                Common.logHelper.Info(GetType(), "开始匹配非首次");
                mappingManager.isFirst = isFirst;
                int count = SQL.Name_CountTable();

                // Each student is looked up by uid in the stored table. No row gives an UNCONNECT
                // entry; a stored row becomes OFFLINE, and becomes ONLINE only when its MAC is
                // among the currently unpaired pads.
                foreach (studentInfo student in studentList)
                {
                    object data = SQL.FindItemInTable("uid", student.uid.ToString());
                    FendaRio.PaperPen.mappingInfo tempMap;
                    if (data == null)
                    {
                        tempMap = new mappingInfo();
                        tempMap.uid = student.uid.ToString();
                        tempMap.username = student.username;
                        tempMap.index = student.index;
                        tempMap.avator = student.avator;
                        tempMap.connectType = CONNECT_TYPE.UNCONNECT;
                        tempMap.userid = student.userid;
                        tempMap.awarded = student.awarded;
                        tempMap.maxAward = student.maxAward;

                        mappingManager.dicMappingRef[tempMap.uid] = tempMap;
                        continue;
                    }

                    // Columns 1 to 6 are read as MAC, uid, name, index, avatar and userid,
                    // matching the argument order MappingFinish passes to MappingInfo_FillTable;
                    // column 0 is not read.
                    System.Data.SQLite.SQLiteDataReader reader = data as System.Data.SQLite.SQLiteDataReader;
                    tempMap = new mappingInfo();
                    tempMap.macStr = reader.GetValue(1).ToString();
                    tempMap.uid = reader.GetValue(2).ToString();
                    tempMap.username = reader.GetValue(3).ToString();
                    tempMap.index = reader.GetValue(4).ToString();
                    tempMap.avator = reader.GetValue(5).ToString();
                    tempMap.connectType = CONNECT_TYPE.OFFLINE;
                    tempMap.userid = reader.GetValue(6).ToString();
                    // Awards come from the current student list, not from the database.
                    tempMap.awarded = student.awarded;
                    tempMap.maxAward = student.maxAward;

                    bool bOver = false;
                    int unMappingCount = mappingManager.unMappingMacList.Count;
                    if (unMappingCount != 0)
                    {
                        // The loop bound is fixed before the scan, and the matched MAC is removed
                        // only after it, so list indices stay valid during the loop.
                        for (int index = 0; index < unMappingCount; index++)
                        {
                            string macstr = mappingManager.unMappingMacList[index];
                            if (macstr == tempMap.macStr)
                            {
                                tempMap.connectType = CONNECT_TYPE.ONLINE;

                                // Unlike IsOverName, this duplicate-name check looks only at
                                // studentList.
                                foreach (studentInfo temStu in studentList)
                                {
                                    if (tempMap.username == temStu.username
                                        && tempMap.uid != temStu.uid.ToString())
                                    {
                                        bOver = true;
                                    }
                                }

                                if (bOver)
                                    mappingManager.SetDeviceName(tempMap.macStr, tempMap.userid.Substring(2));
                                else
                                    mappingManager.SetDeviceName(tempMap.macStr, tempMap.username);
                                mappingManager.CreateDrawMap(macstr, tempMap.uid);
                            }
                        }
                        if (tempMap.connectType == CONNECT_TYPE.ONLINE)
                            mappingManager.unMappingMacList.Remove(tempMap.macStr);
                    }

                    // Every stored pair is recorded under both its uid and its MAC and added to
                    // the disconnected list, whether or not it was just matched to an online pad.
                    mappingManager.dicMappingRef[tempMap.uid] = tempMap;
                    mappingManager.dicAlreadyMappingRef[tempMap.macStr] = tempMap;
                    mappingManager.alreadyMappingButDisconnectList.Add(tempMap.macStr);
                }
                InitMappingCheckTimer();
            }
        }

        // 匹配完成
        public void MappingFinish()
        {
            RbControlManager mappingManager = RbControlManager.CreateInstance();

            if (isFirstMapping)   // 第一次写入数据
            {
                // Under a lock on dicMappingRef, each entry with a MAC is written to the database
                // and copied as ONLINE into dicAlreadyMappingRef, keyed by MAC. Entries without a
                // MAC are unpaired students and are skipped. Awards are not copied.
                bool lockFlag = false;
                try
                {
                    System.Threading.Monitor.Enter(mappingManager.dicMappingRef, ref lockFlag);
                    foreach (var obj in mappingManager.dicMappingRef)
                    {
                        if (obj.Value.macStr == null || obj.Value.macStr == "")
                        {
                            continue;
                        }

                        SQL.MappingInfo_FillTable(obj.Value.macStr, obj.Value.uid, obj.Value.username, obj.Value.index, obj.Value.avator, obj.Value.userid);
                        mappingInfo mapInfo = new mappingInfo();
                        mapInfo.uid = obj.Value.uid.ToString();
                        mapInfo.index = obj.Value.index;
                        mapInfo.connectType = CONNECT_TYPE.ONLINE;
                        mapInfo.username = obj.Value.username;
                        mapInfo.avator = obj.Value.avator;
                        mapInfo.macStr = obj.Value.macStr;
                        mapInfo.userid = obj.Value.userid;

                        mappingManager.dicAlreadyMappingRef[obj.Value.macStr] = mapInfo;
                    }
                }
                finally
                {
                    if (lockFlag)
                        System.Threading.Monitor.Exit(mappingManager.dicMappingRef);
                }

                // The connection is closed only after this first-time write; in restore mode it
                // stays open.
                SQL.CloseSQLite();
            }

            // Students still in the manager's list get an UNCONNECT entry unless their uid is
            // already mapped. After first-time pairing, this list holds only the students no pad
            // was handed to.
            foreach (studentInfo student in mappingManager.studentList)
            {
                mappingInfo tempMap = new mappingInfo();
                tempMap.uid = student.uid.ToString();
                tempMap.index = student.index;
                tempMap.connectType = CONNECT_TYPE.UNCONNECT;
                tempMap.username = student.username;
                tempMap.avator = student.avator;
                tempMap.userid = student.userid;
                tempMap.awarded = student.awarded;
                tempMap.maxAward = student.maxAward;
                if (!mappingManager.dicMappingRef.ContainsKey(tempMap.uid))
                    mappingManager.dicMappingRef[tempMap.uid] = tempMap;
            }

            // Subscribers receive the whole uid-keyed map under the UPDATE_MAPPINGDATA token.
            Common.CmdMessagePack pack = new Common.CmdMessagePack(GetType(), typeof(ConnectGuideView));
            pack.msg = mappingManager.dicMappingRef;

            mappingManager.isFirst = false;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(
            pack, "UPDATE_MAPPINGDATA");
        }

        /// <summary>
        /// On the final panel the icon saves and closes. On earlier panels it asks the teacher, and
        /// only 退出课程 closes the window and sends FORM_STOPMAPPING.
        /// </summary>
        private void WindowClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Connect_guide_third.Visibility == Visibility.Visible)
            {
                MappingFinish();

                NormalClose = true;
                Close();
            }
            else
            {
                MessageBoxResult result = views.WelnetorMessageBox.ShowMessage("不进行手写板匹配，将不能正常授课，建议您去匹配", "去匹配", "退出课程", (int)Common.MESSAGE_TYPE.INFORMATION);
                views.WelnetorMessageBox.welnetorBox.GetResult = delegate()
                {
                    // Only a result other than OK and None counts as 退出课程; both of those leave the
                    // window open.
                    if (views.WelnetorMessageBox.GetStatus() != MessageBoxResult.OK && views.WelnetorMessageBox.GetStatus() != MessageBoxResult.None)
                    {
                        // NormalClose is set first, so window_Closing lets this close through.
                        NormalClose = true;
                        Close();
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", "FORM_STOPMAPPING");
                    }
                };
            }
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // A close that did not come through NormalClose is held back only for course PackType
            // "1" during first-time pairing; every other close goes ahead.
            if (NormalClose == false && App.Course.PackType == "1")
            {
                if (isFirstMapping)
                {
                    // The message box is not modal, so the window stays open until the teacher
                    // chooses "退出课程".
                    e.Cancel = true;
                    MessageBoxResult result = views.WelnetorMessageBox.ShowMessage("不进行手写板匹配，将不能正常授课，建议您去匹配", "去匹配", "退出课程", (int)Common.MESSAGE_TYPE.INFORMATION);
                    views.WelnetorMessageBox.welnetorBox.GetResult = delegate()
                    {
                        if (views.WelnetorMessageBox.GetStatus() != MessageBoxResult.OK && views.WelnetorMessageBox.GetStatus() != MessageBoxResult.None)
                        {
                            NormalClose = true;
                            Close();
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", "FORM_STOPMAPPING");
                        }
                    };
                }
            }
            // A closed window takes no more progress updates.
            if (!e.Cancel)
                timerCheckMappingStatus.Stop();
        }
    }
}
