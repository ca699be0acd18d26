/*
 * Shows a pop-up list of students split into three tabs by handwriting-pad connection state:
 * online, offline and unmatched. From it the user can bind an unmatched student to a free pad,
 * unbind a student, or open a personal reward. One shared instance is handed out by CreateInstance
 * and hosted on the canvas of a NameListBackground window; clicking that window's backdrop only
 * hides it, so later calls can re-initialise and re-show the same control. Three lists are filled
 * from a uid-keyed mapping dictionary: first the one passed in, then every 3 seconds the
 * RbControlManager's dicMappingRef. ShowList turns the list that matches a panel's name into A–Z
 * and '#' groups. Binding and unbinding edit the manager's dictionaries and free-pad list, the
 * per-class SQLite mapping table, the count text blocks and the three lists directly. The timer's
 * redraw is driven by comparing counts with that text.
 */
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.ViewModel;
using FendaRio.views.Reward;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// PaperPenStudentList.xaml 的交互逻辑
    /// </summary>
    public partial class PaperPenStudentList : UserControl
    {
        /// <summary>
        /// Copied from App.Course each time the constructor or Init runs.
        /// </summary>
        public string classbagid = "";
        /// <summary>
        /// Names the per-class SQLite file (classid + ".db") and one folder level of the avatar
        /// path.
        /// </summary>
        private string classid = "";//当前课堂id
        /// <summary>
        /// The caller's dictionary, keyed by uid (see the indexer use in
        /// mapping_MouseLeftButtonDown). It is assigned, not copied, so setting connectType through
        /// it changes the caller's mappingInfo objects. It is also searched by userid when binding
        /// or unbinding, and scanned for duplicate names.
        /// </summary>
        private Dictionary<string, mappingInfo> mapStatus = new Dictionary<string, mappingInfo>();//学生匹配状态
        /// <summary>
        /// Shared mapping state: dicMappingRef is keyed by uid, dicAlreadyMappingRef by pad MAC,
        /// and unMappingMacList holds the MACs of pads not yet bound.
        /// </summary>
        private RbControlManager mappingManager = RbControlManager.CreateInstance();
        /// <summary>
        /// The pad picker currently placed in nomacthPanel. It is rebuilt on each Match and carries
        /// the userid and name of the student being bound.
        /// </summary>
        private WritePadList w;//手写板列表
        /// <summary>
        /// The Match text block whose picker is open, so that a second click on the same one closes
        /// it instead of reopening it.
        /// </summary>
        private TextBlock last = new TextBlock();

        /// <summary>
        /// Created here but started and wired up only in the private constructor, so Init does not
        /// add a second Elapsed handler.
        /// </summary>
        public Timer timerUpdateStatusList = new Timer();//匹配的计时器

        /// <summary>
        /// Working lists behind the three tabs. The timer rebuilds them; binding and unbinding
        /// patch them between ticks.
        /// </summary>
        private List<mappingInfo> onlineList = new List<mappingInfo>() { };
        private List<mappingInfo> offlineList = new List<mappingInfo>() { };
        private List<mappingInfo> nomatchList = new List<mappingInfo>() { };
        /// <summary>
        /// Which tab is selected; the style methods keep exactly one of the three true. The timer
        /// redraws only the selected tab.
        /// </summary>
        private bool onlineBtnMouseDown = true;
        private bool offlineBtnMouseDown = false;
        private bool noMatchBtnMouseDown = false;

        /// <summary>
        /// The shared instance. SetNull only clears this reference, so the next CreateInstance
        /// builds a new control and a new host window.
        /// </summary>
        private static PaperPenStudentList _penstulist = null;
        private NameListBackground parent = null;
        private static object Singleton_Lock = new object();

        /// <summary>
        /// Returns the shared control. The first call builds it (and shows its window); later calls
        /// re-run Init with the new status and position and make the host window visible again. The
        /// owner window p is used only when the instance is first built.
        /// </summary>
        public static PaperPenStudentList CreateInstance(Dictionary<string, mappingInfo> stuMappingStatus, PositionInfo info, views.WindowCourse p)
        {
            if (_penstulist == null)
            {
                lock (Singleton_Lock)
                {
                    // Re-checked under the lock because another caller may have built the instance
                    // after the outer check.
                    if (_penstulist == null)
                        _penstulist = new PaperPenStudentList(stuMappingStatus, info, p);
                    else
                        _penstulist.Init(stuMappingStatus, info);
                }
            }
            else
            {
                _penstulist.Init(stuMappingStatus, info);
                _penstulist.parent.Visibility = Visibility.Visible;
            }

            return _penstulist;
        }

        /// <summary>
        /// Drops only the static reference; it does not stop the timer or hide the window of the
        /// old instance.
        /// </summary>
        public static void SetNull()
        {
            _penstulist = null;
        }

        /// <summary>
        /// Re-binds the control to a new status dictionary. It clears the lists before SetStuNum
        /// because SetStuNum appends, then selects the online tab.
        /// </summary>
        public void Init(Dictionary<string, mappingInfo> stuMappingStatus, PositionInfo info)
        {
            mapStatus = stuMappingStatus;
            classid = App.Course.ClassID;
            classbagid = App.Course.ClassBagid;
            onlineList.Clear();
            offlineList.Clear();
            nomatchList.Clear();
            SetStuNum();
            ShowList(onlineStudentView);
            OnlineStyle();

            // Centres the control over a column. For example, with point.X 500, Width 480 and
            // colWid 80, Left = 500 − 240 + 40 + 1 = 301; Bottom is fixed at 63.
            if (info != null)
            {
                Canvas.SetLeft(this, info.point.X - this.Width / 2 + info.colWid / 2 + 1);
                Canvas.SetBottom(this, 63);
            }
        }

        /// <summary>
        /// Set by the Match button's TouchDown and read by its TouchLeave, so that binding runs
        /// once per tap.
        /// </summary>
        private bool bMatchTouchDown = false;
        private bool bTouchdown = false;
        /// <summary>
        /// Time of the last accepted reward tap, used by DoReward's 800 ms debounce.
        /// </summary>
        private UInt64 nLastTime = Tool.GetMilliSecondTimeStamp();

        private bool bRewardTouchDown = false;
        /// <summary>
        /// True only while Reward_TouchLeave is running, so that a mouse click or unbind raised
        /// during a touch reward is ignored.
        /// </summary>
        private bool bRewardTouchLeave = false;

        /// <summary>
        /// Builds the host window owned by the course window, loads the counts and the online list,
        /// starts the 3-second refresh timer, positions itself, hooks the backdrop close handlers
        /// and shows the window.
        /// </summary>
        private PaperPenStudentList(Dictionary<string, mappingInfo> stuMappingStatus, PositionInfo info, views.WindowCourse wincourse)
        {
            InitializeComponent();
            parent = new NameListBackground();
            parent.Owner = wincourse;
            classid = App.Course.ClassID;
            classbagid = App.Course.ClassBagid;          
            mapStatus = stuMappingStatus;
            onlineList.Clear();
            offlineList.Clear();
            nomatchList.Clear();

            SetStuNum();
            ShowList(onlineStudentView);

            // Enabling before the handler is attached is harmless: the first Elapsed comes one
            // interval later, 3000 ms.
            timerUpdateStatusList.Enabled = true;//到达时间的时候执行事件；
            timerUpdateStatusList.Interval = 3000;//设置间隔时间，单位为毫秒；  
            timerUpdateStatusList.Elapsed += new System.Timers.ElapsedEventHandler(timersTimer_updateStatus);//到达时间的时候执行事件； 

            if (info != null)
            {
                Canvas.SetLeft(this, info.point.X - this.Width / 2 + info.colWid / 2 + 1);
                Canvas.SetBottom(this, 63);
            }

            // The control sits on the host's canvas so that the Canvas.SetLeft and SetBottom calls
            // position it.
            parent.can.Children.Add(this);
            // A backdrop click hides the host window rather than closing it, so the shared
            // instance can be shown again. App.nLastFlagCloseTime is shared, so a close within 150
            // ms of the previous one is ignored. For example, a touch at t=1000 followed by its
            // mouse click at t=1040 gives span 40 and is not handled again.
            parent.back.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                UInt64 span = Tool.GetMilliSecondTimeStamp() - App.nLastFlagCloseTime;
                if (span > 150)
                {
                    App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                    logHelper.Info(GetType(), "PaperPenStudentList_MouseLeftButtonDown");
                    parent.Visibility = Visibility.Collapsed;
                    e.Handled = true;
                }
            };
            // Touch version of the same backdrop close, sharing the same 150 ms gap.
            parent.back.TouchDown += (object sender, TouchEventArgs e) =>
             {
                 UInt64 span = Tool.GetMilliSecondTimeStamp() - App.nLastFlagCloseTime;
                 if (span > 150)
                 {
                     App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                     logHelper.Info(GetType(), "PaperPenStudentList_MouseLeftButtonDown");
                     parent.Visibility = Visibility.Collapsed;
                     e.Handled = true;
                 }
             };
            parent.Show();
            parent.SetTimeTopmost();
        }

        #region 颜色匹配列表相关
        /// <summary>
        /// 响应间隔时间到达的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timersTimer_updateStatus(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is queued to
            // this control's dispatcher, which owns the lists and text blocks.
            this.Dispatcher.InvokeAsync(() =>
            {
                onlineList.Clear();
                offlineList.Clear();
                nomatchList.Clear();
                // Snapshots the manager's values into a new list and classifies from that, not
                // from mapStatus.
                List<mappingInfo> udelist = new List<mappingInfo>(mappingManager.dicMappingRef.Values);
                int len = udelist.Count;
                for (int i = 0; i < len; i++)
                {
                    mappingInfo d = udelist[i];
                    // Anything that is neither ONLINE nor OFFLINE, including UNCONNECT, goes to
                    // the unmatched list.
                    if (d.connectType == CONNECT_TYPE.ONLINE) onlineList.Add(d);        //在线
                    else if (d.connectType == CONNECT_TYPE.OFFLINE) offlineList.Add(d); //离线
                    else nomatchList.Add(d);                                            //未匹配
                }

                // A tab is redrawn only when its count text changes. If one student leaves and
                // another joins between ticks, the count stays the same and the panel is not
                // rebuilt.
                if (onlineNum.Text != onlineList.Count.ToString())
                {
                    onlineNum.Text = onlineList.Count.ToString();
                    if (onlineBtnMouseDown)
                    {
                        // Shows the panel before ShowList, which collapses it again and shows
                        // noStudent if the list is empty.
                        onlineStudent.Visibility = Visibility.Visible;
                        noStudent.Visibility = Visibility.Collapsed;
                        ShowList(onlineStudentView);
                    }
                }
                if (offlineNum.Text != offlineList.Count.ToString())
                {
                    offlineNum.Text = offlineList.Count.ToString();
                    if (offlineBtnMouseDown)
                    {
                        offlineStudent.Visibility = Visibility.Visible;
                        noStudent.Visibility = Visibility.Collapsed;
                        ShowList(offlineStudentView);
                    }
                }
                if (noMatchNum.Text != nomatchList.Count.ToString())
                {
                    noMatchNum.Text = nomatchList.Count.ToString();
                    if (noMatchBtnMouseDown)
                    {
                        noMatchStudent.Visibility = Visibility.Visible;
                        noStudent.Visibility = Visibility.Collapsed;
                        ShowList(noMatchStudentView, true);
                    }
                }
            });
        }

        /// <summary>
        ///  设置学生人数
        /// </summary>
        private void SetStuNum()
        {
            // Appends to the three lists without clearing them, so callers clear first. A null
            // mapStatus leaves the count texts unchanged.
            if (mapStatus != null)
            {
                List<mappingInfo> udelist = new List<mappingInfo>(mapStatus.Values);
                int len = udelist.Count;
                for (int i = 0; i < len; i++)
                {
                    mappingInfo d = udelist[i];
                    if (d.connectType == CONNECT_TYPE.ONLINE) onlineList.Add(d);
                    else if (d.connectType == CONNECT_TYPE.OFFLINE) offlineList.Add(d);
                    else nomatchList.Add(d);
                }
                onlineNum.Text = onlineList.Count.ToString();
                offlineNum.Text = offlineList.Count.ToString();
                noMatchNum.Text = nomatchList.Count.ToString();
            }
        }

        /// <summary>
        /// 匹配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void match_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bMatchTouchDown = true;
        }
        /// <summary>
        /// Runs Match only if a TouchDown on a Match button came first, then resets the flag.
        /// </summary>
        private void match_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            if (bMatchTouchDown)
            {
                Match(sender);
            }
            bMatchTouchDown = false;
        }

        /// <summary>
        /// Opens or toggles the pad picker for one unmatched student. Clicking the same Match text
        /// again removes the picker. Otherwise any old picker is removed and a new WritePadList is
        /// built for the student's userid and name. It gets one clickable row per free MAC, or a
        /// single notice row when none is free, and is placed above or below the button depending
        /// on space.
        /// </summary>
        private void Match(object sender)
        {
            TextBlock text = sender as TextBlock;
            StudentInfoItem p = Tool.FindParent<StudentInfoItem>(text);
            // Toggle-off path. last becomes a fresh TextBlock that no real button can equal, so
            // the next click on any Match opens a picker.
            if (text == last)
            {
                nomacthPanel.Children.Remove(w);
                w.padId.Children.Clear();
                last = new TextBlock();
            }
            else
            {
                nomacthPanel.Children.Remove(w);
                w = new WritePadList(p._userid, p._name);
                w.padId.Children.Clear();

                // With no free pads the picker holds one plain row with no click handler, so
                // nothing can be bound from it.
                if (mappingManager.unMappingMacList.Count == 0)
                {
                    TextBlock t = new TextBlock()
                    {
                        Text = "暂无可用手写板，请检查设备是否开启",
                        Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
                        Padding = new Thickness(40, 10, 50, 10),
                        FontSize = 16,
                        Height = 42
                    };
                    w.padId.Children.Add(t);
                }
                else
                {
                    foreach (String mac in mappingManager.unMappingMacList)
                    {
                        // The row text is a 4-character prefix followed by the MAC.
                        // mapping_MouseLeftButtonDown recovers the MAC with Substring(4), so the
                        // prefix length must stay in step.
                        TextBlock t = new TextBlock()
                        {
                            Text = "手写板：" + mac,
                            Cursor = Cursors.Hand,
                            Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
                            Padding = new Thickness(40, 10, 50, 10),
                            FontSize = 16,
                            Height = 42
                        };
                        t.MouseEnter += t_MouseEnter;
                        t.MouseLeave += t_MouseLeave;
                        t.MouseLeftButtonDown += mapping_MouseLeftButtonDown;
                        w.padId.Children.Add(t);
                    }
                }

                // Picker height: 42 per row plus 20, capped at 188. For example, 3 rows give 146,
                // and 4 or more give 188.
                int c = w.padId.Children.Count;
                double pickerHeight = c > 4 ? 188 : c * 42 + 20;

                // The offset within noMatchStudent decides whether there is room below; the offset
                // within nomacthPanel sets the margin, because the picker is added to that panel.
                Point relativePoint = text.TranslatePoint(new Point(0, 0), noMatchStudent);
                Point panelPoint = text.TranslatePoint(new Point(0, 0), nomacthPanel);

                nomacthPanel.Children.Add(w);

                // With 530 as the usable height, if the room below the button exceeds the picker
                // height, the picker opens below with its top arrow. Otherwise it opens above with
                // its bottom arrow. For example, Y 400 and 3 rows gives 130 < 146, so the top
                // margin becomes panelPoint.Y − 136.
                if (530 - relativePoint.Y > pickerHeight)
                {
                    w.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    w.Margin = new System.Windows.Thickness(0, panelPoint.Y + 22, 75, 0);
                    w.bottomIndex.Visibility = Visibility.Collapsed;
                    w.topIndex.Visibility = Visibility.Visible;
                }
                else
                {
                    w.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    w.Margin = new System.Windows.Thickness(0, panelPoint.Y - pickerHeight + 10, 75, 0);
                    w.bottomIndex.Visibility = Visibility.Visible;
                    w.topIndex.Visibility = Visibility.Collapsed;
                }

                last = text;
            }
        }
        /// <summary>
        /// Mouse path to Match; marked handled so that ancestor handlers such as
        /// nomatchItem_MouseLeftButtonDown skip it.
        /// </summary>
        private void match_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Match(sender);
        }

        /// <summary>
        /// Hover colour handlers for the pad rows in the picker.
        /// </summary>
        private void t_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            text.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }

        private void t_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            text.Foreground = new SolidColorBrush(Color.FromRgb(0, 193, 138));
        }

        ///<summary>
        ///update数据
        ///</summary>
        ///<param name="item"></param>
        private void UpdateList(mappingInfo item)
        {
            foreach (StackPanel p in noMatchStudentView.Children)
            {
                TextBlock node = p.Children[0] as TextBlock;
                if (node.Text == item.index)
                {
                    for (int i = 1; i < p.Children.Count; i++)
                    {
                        StudentInfoItem s = p.Children[i] as StudentInfoItem;
                        if (item.userid == s.userid.Text && item.username == s.name.Text)
                        {
                            p.Children.RemoveAt(i);
                        }
                    }

                    if (p.Children.Count == 1 && noMatchStudentView.Children.Count == 1)
                    {
                        noMatchStudent.Visibility = Visibility.Collapsed;
                        noStudent.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// 手写板匹配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mapping_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock node = sender as TextBlock;
            nomacthPanel.Children.Remove(w);
            string uid = w.userid;
            // Drops the 4-character row prefix added in Match to get the MAC.
            string macstr = node.Text.Substring(4);

            CommonToast t = new CommonToast();
            t.Owner = parent;
            // The gateway is pinged only when one is set; an empty strGateWay skips this check.
            if (!string.IsNullOrEmpty(mappingManager.strGateWay) && !LinkCommon.IsPingIP(mappingManager.strGateWay))
            {
                t.ShowToastFail("匹配失败，请重试");
                logHelper.Info(GetType(), "单人匹配失败,网络异常,mac：" + macstr + "");
            }
            else if (mappingManager.unMappingMacList.Contains(macstr))
            {
                // Builds an ONLINE copy of the student's entry, found by userid, carrying the
                // chosen MAC.
                mappingInfo tempInfo = new mappingInfo();
                if (mapStatus != null)
                {
                    List<mappingInfo> list = new List<mappingInfo>(mapStatus.Values);
                    int len = list.Count;
                    for (int i = 0; i < len; i++)
                    {
                        mappingInfo d = list[i];
                        if (d.userid == uid)
                        {
                            tempInfo.index = d.index;
                            tempInfo.uid = d.uid;
                            tempInfo.username = d.username;
                            tempInfo.avator = d.avator;
                            tempInfo.userid = d.userid;
                            tempInfo.awarded = d.awarded;
                            tempInfo.maxAward = d.maxAward;
                            tempInfo.macStr = macstr;
                            tempInfo.connectType = CONNECT_TYPE.ONLINE;
                            break;
                        }
                    }
                }

                // When another student shares the same username, the pad is named with the userid
                // from its third character on instead of the name.
                if (IsOverNmae(tempInfo))
                    mappingManager.SetDeviceName(macstr, tempInfo.userid.Substring(2));
                else
                    mappingManager.SetDeviceName(macstr, tempInfo.username);
                // Records the binding in both directions (uid to info, MAC to info) and takes the
                // MAC off the free list, so no other picker offers it.
                mappingManager.dicMappingRef[tempInfo.uid] = tempInfo;
                mappingManager.dicAlreadyMappingRef[macstr] = tempInfo;
                mappingManager.unMappingMacList.Remove(macstr);

                // w.name, the name the picker was built with, is stored as the username.
                UpdataSQLite(macstr, tempInfo.uid, w.name, tempInfo.index, tempInfo.avator, tempInfo.userid);
                // The counts are adjusted by one from the current text rather than recounted. For
                // example, "5" and "3" become "6" and "2".
                onlineNum.Text = (Convert.ToInt32(onlineNum.Text) + 1).ToString();
                noMatchNum.Text = (Convert.ToInt32(noMatchNum.Text) - 1).ToString();
                mapStatus[tempInfo.uid].connectType = CONNECT_TYPE.ONLINE;

                UpdateList(tempInfo);

                // A separate ONLINE copy goes into onlineList, so the online tab can show the
                // student before the next timer tick.
                mappingInfo tempInfoAdd = new mappingInfo()
                {
                    avator = tempInfo.avator,
                    connectType = CONNECT_TYPE.ONLINE,
                    uid = tempInfo.uid,
                    index = tempInfo.index,
                    username = tempInfo.username,
                    userid = tempInfo.userid,
                    macStr = macstr,
                    awarded = tempInfo.awarded,
                    maxAward = tempInfo.maxAward
                };
                onlineList.Add(tempInfoAdd);

                // The break straight after Remove ends the foreach before the changed list is
                // enumerated again.
                foreach (mappingInfo n in nomatchList)
                {
                    if (n.uid == tempInfo.uid)
                    {
                        nomatchList.Remove(n);
                        break;
                    }
                }

                ShowList(noMatchStudentView);
                t.ShowToastSuccess("匹配成功");
                logHelper.Info(GetType(), "单人匹配成功,mac：" + macstr + "    name(uid):" + w.name + "(" + uid + "");
                mappingManager.CreateDrawMap(macstr, tempInfoAdd.uid);

                // Sends the bound uid through the MVVM Light messenger under the token
                // "NOTIFYUPDATELIST", tagged with this type and StuAnswerControl.
                CmdMessagePack cmdPack = new CmdMessagePack(GetType(), typeof(StuAnswerControl),tempInfoAdd.uid,null);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cmdPack, "NOTIFYUPDATELIST");
            }
            else
            {
                t.ShowToastFail("匹配失败，请重试");
                logHelper.Info(GetType(), "单人匹配失败设备不在线,mac：" + macstr + "");
            }
        }

        /// <summary>
        /// Opens the class database, makes sure the mapping table is set up, writes the
        /// MAC-to-student row and closes the database again on every call.
        /// </summary>
        private void UpdataSQLite(string macstr, string uid, string username, string index, string avator, string userid)
        {
            SQLiteData sqliteData = new SQLiteData();
            sqliteData.OpenSQLite(classid + ".db");
            sqliteData.CreateTable(StoreType.MAPPING_TYPE);  //匹配表
            sqliteData.MappingInfo_FillTable(macstr, uid, username, index, avator, userid);
            sqliteData.CloseSQLite();
        }
        #endregion

        #region

        /// <summary>
        /// Adds one letter group to a tab. Child 0 is always the header, and student items follow
        /// it; UpdateList and DelIndex both rely on that layout.
        /// </summary>
        private void AddIndex(StackPanel s, string index)
        {
            StackPanel groupPanel = new StackPanel { Width = 480 };
            TextBlock header = new TextBlock
            {
                Background = new SolidColorBrush(Color.FromRgb(241, 241, 241)),
                FontFamily = new FontFamily("微软雅黑"),
                FontSize = 12,
                Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153)),
                Padding = new Thickness(30, 0, 0, 0),
                Text = index,
                Height = 16,
                Width = 480
            };
            groupPanel.Children.Add(header);
            s.Children.Add(groupPanel);
        }

        /// <summary>
        /// Adds 27 groups in fixed order, so positions 0–25 are 'A'–'Z' and 26 is '#'. ShowList
        /// indexes into them by that position.
        /// </summary>
        private void StudentNameIndex(StackPanel s)
        {
            for (char i = 'A'; i <= 'Z'; i++)
            {
                AddIndex(s, i.ToString());
            }
            AddIndex(s, "#");
        }

        /// <summary>
        /// Removes groups that hold only their header. count starts at 27 to match
        /// StudentNameIndex. After a removal both count and i step back, so the group that shifted
        /// into slot i is checked next. For example, A empty and B filled: A is removed at i=0, and
        /// then B, now at 0, is checked.
        /// </summary>
        private void DelIndex(StackPanel parent)
        {
            int count = 27;
            for (int i = 0; i < count; i++)
            {
                StackPanel s = parent.Children[i] as StackPanel;
                if (s.Children.Count == 1)
                {
                    parent.Children.RemoveAt(i);
                    count--;
                    i--;
                }
            }
        }

        /// <summary>
        /// True when a student with a different uid has the same username; false when mapStatus is
        /// null. Used for the pad name and passed to each StudentInfoItem.
        /// </summary>
        private bool IsOverNmae(mappingInfo name)
        {
            bool isOver = false;
            if (mapStatus == null)
                return isOver;
            List<mappingInfo> list = new List<mappingInfo>(mapStatus.Values);
            int len = list.Count;
            for (int i = 0; i < len; i++)
            {
                mappingInfo d = list[i];
                if (name.uid != d.uid)
                    if (name.username == d.username)
                    {
                        isOver = true;
                        break;
                    }
            }
            return isOver;
        }

        /// <summary>
        /// Rebuilds one tab from scratch: it clears the panel, adds the 27 groups, fills them from
        /// the list chosen by the panel's Name, and removes empty groups. An empty list collapses
        /// the tab, shows noStudent and returns before DelIndex.
        /// </summary>
        private void ShowList(StackPanel parent, bool match = false)
        {
            parent.Children.Clear();
            StudentNameIndex(parent);
            if (parent.Name == "onlineStudentView")
            {
                if (onlineList.Count == 0)
                {
                    onlineStudent.Visibility = Visibility.Collapsed;
                    noStudent.Visibility = Visibility.Visible;
                    return;
                }
                foreach (mappingInfo stuInfo in onlineList)
                {
                    int index = stuInfo.index[0] - 65; //处理索引从A开始，非英文都是#的情况
                    if (!Regex.IsMatch(stuInfo.username[0].ToString(), @"[\u4e00-\u9fa5]|[a-zA-Z]"))
                        index = 26;
                    var s = onlineStudentView.Children[index] as StackPanel;

                    //加载头像
                    var path = Tool.GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount + "\\" + classid + "\\stuAvator\\" + stuInfo.avator.Substring(stuInfo.avator.LastIndexOf('/') + 1);
                    // The avatar file name is the part after the last '/' of the avator URL, put
                    // under the local root, account, class and stuAvator folders. Every "jpg" in
                    // the whole path becomes "png", so ".../x.jpg" is read as
                    // "...\stuAvator\x.png".
                    path = path.Replace("jpg", "png");
                    // View models are shared per uid. Identity and avatar are overwritten each
                    // time, but the award fields are filled only while empty, so values set
                    // elsewhere are kept.
                    StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(stuInfo.uid);
                    if (vm != null)
                    {
                        vm.Uid = stuInfo.uid;
                        vm.Userid = stuInfo.userid;
                        vm.Username = stuInfo.username;
                        vm.Avator = path;

                        if (string.IsNullOrEmpty(vm.Awarded)) {
                            vm.Awarded = stuInfo.awarded.ToString();
                        }

                        if (string.IsNullOrEmpty(vm.MaxAward))
                        {
                            vm.MaxAward = stuInfo.maxAward.ToString();
                        }
                    }
                    // The last argument marks a name shared by another student.
                    StudentInfoItem u = new StudentInfoItem(vm,false,true, IsOverNmae(stuInfo) );

                    //解绑
                    u.Untying.MouseLeftButtonDown += Untying_MouseLeftButtonDown;
                    // Online items get unbind handlers and a visible reward button; offline items
                    // below get only unbind.
                    u.Untying.TouchDown += Untying_TouchDown;
                    u.Untying.TouchLeave += Untying_TouchLeave;
                    //奖励
                    u.papenReward.Click += this.Reward_MouseLeftButtonDown;
                    u.papenReward.TouchDown += this.Reward_TouchDown;
                    u.papenReward.TouchLeave += this.Reward_TouchLeave;
                    // The reward button is made visible explicitly, and only for online items.
                    u.papenReward.Visibility = System.Windows.Visibility.Visible;
                    
                    s.Children.Add(u);
                }
            }
            else if (parent.Name == "offlineStudentView")
            {
                if (offlineList.Count == 0)
                {
                    offlineStudent.Visibility = Visibility.Collapsed;
                    noStudent.Visibility = Visibility.Visible;
                    return;
                }
                foreach (mappingInfo stuInfo in offlineList)
                {
                    int index = stuInfo.index[0] - 65; //处理索引从A开始，非英文都是#的情况
                    if (!Regex.IsMatch(stuInfo.username[0].ToString(), @"[\u4e00-\u9fa5]|[a-zA-Z]"))
                        index = 26;
                    var s = offlineStudentView.Children[index] as StackPanel;


                    //加载头像
                    var path = Tool.GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount + "\\" + classid + "\\stuAvator\\" + stuInfo.avator.Substring(stuInfo.avator.LastIndexOf('/') + 1);
                    path = path.Replace("jpg", "png");
                    StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(stuInfo.uid);
                    if (vm != null)
                    {
                        vm.Uid = stuInfo.uid;
                        vm.Userid = stuInfo.userid;
                        vm.Username = stuInfo.username;
                        vm.Avator = path;
                        if (string.IsNullOrEmpty(vm.Awarded))
                        {
                            vm.Awarded = stuInfo.awarded.ToString();
                        }

                        if (string.IsNullOrEmpty(vm.MaxAward))
                        {
                            vm.MaxAward = stuInfo.maxAward.ToString();
                        }
                    }
                    // Offline items get the same view-model refresh but different constructor
                    // flags and no reward wiring.
                    StudentInfoItem u = new StudentInfoItem(vm, false,true, IsOverNmae(stuInfo));

                    //解绑
                    u.Untying.MouseLeftButtonDown += Untying_MouseLeftButtonDown;
                    u.Untying.TouchDown += Untying_TouchDown;
                    u.Untying.TouchLeave += Untying_TouchLeave;
                    s.Children.Add(u);
                }
            }
            else if (parent.Name == "noMatchStudentView")
            {
                if (nomatchList.Count == 0)
                {
                    noMatchStudent.Visibility = Visibility.Collapsed;
                    noStudent.Visibility = Visibility.Visible;
                    return;
                }
                foreach (mappingInfo stuInfo in nomatchList)
                {
                    int index = stuInfo.index[0] - 65; //处理索引从A开始，非英文都是#的情况
                    if (!Regex.IsMatch(stuInfo.username[0].ToString(), @"[\u4e00-\u9fa5]|[a-zA-Z]"))
                        index = 26;
                    var s = noMatchStudentView.Children[index] as StackPanel;


                    //加载头像
                    var path = Tool.GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount + "\\" + classid + "\\stuAvator\\" + stuInfo.avator.Substring(stuInfo.avator.LastIndexOf('/') + 1);
                    path = path.Replace("jpg", "png");
                    StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(stuInfo.uid);
                    if (vm != null)
                    {
                        vm.Uid = stuInfo.uid;
                        vm.Userid = stuInfo.userid;
                        vm.Username = stuInfo.username;
                        vm.Avator = path;
                        if (string.IsNullOrEmpty(vm.Awarded))
                        {
                            vm.Awarded = stuInfo.awarded.ToString();
                        }

                        if (string.IsNullOrEmpty(vm.MaxAward))
                        {
                            vm.MaxAward = stuInfo.maxAward.ToString();
                        }
                    }
                    // Unmatched items are built with the first flag true and get the item and
                    // Match click handlers instead of unbind and reward.
                    StudentInfoItem u = new StudentInfoItem(vm, true, true, IsOverNmae(stuInfo));

                    //匹配
                    u.MouseLeftButtonDown += nomatchItem_MouseLeftButtonDown;
                    // Match click on an unmatched item; Match finds the owning StudentInfoItem
                    // from this text block.
                    u.match.MouseLeftButtonDown += match_MouseLeftButtonDown;
                    s.Children.Add(u);
                }
            }

            // Runs only when the list was not empty, because of the early returns above.
            DelIndex(parent);
        }

        /// <summary>
        /// Touch start on an unbind button. The flag also makes Untying_MouseLeftButtonDown skip a
        /// click while the touch is down.
        /// </summary>
        private void Untying_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bTouchdown = true;
        }
        /// <summary>
        /// Runs Untying only if a TouchDown on an unbind button came first, then resets the flag.
        /// </summary>
        private void Untying_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            if (bTouchdown)
            {
                Untying(sender);
            }
            bTouchdown = false;
        }

        /// <summary>
        /// Deletes the student's mapping row by userid from the class database, opening and closing
        /// it per call.
        /// </summary>
        private void DelSQLite(string userid)
        {
            SQLiteData sqliteData = new SQLiteData();
            sqliteData.OpenSQLite(classid + ".db");
            sqliteData.CreateTable(StoreType.MAPPING_TYPE);  //匹配表
            sqliteData.MappData_Dele(userid);
            sqliteData.CloseSQLite();
        }

        /// <summary>
        /// 解绑
        /// </summary>
        /// <param name="sender"></param>
        private void Untying(object sender)
        {
            views.WindowCourse ownerWin = null;
            // Keeps the first open WindowCourse. With none, both in-progress checks are skipped.
            foreach (var item in System.Windows.Application.Current.Windows)
            {
                if (ownerWin == null)
                    ownerWin = item as views.WindowCourse;
            }
            if (ownerWin != null)
            {
                if ((ownerWin).remenberRandomModel != null)
                {
                    CommonToast t = new CommonToast();
                    t.Owner = parent;
                    t.ShowToastWarn("习题进行中，请收取后再解绑");
                    return;
                }
                if (ownerWin.listviewPackage.ItemsSource != null)
                {
                    // Any published package item blocks unbinding; items whose IsPublish is null
                    // are skipped.
                    foreach (ListDefaultItem d in (((ownerWin).listviewPackage.ItemsSource) as ObservableCollection<ListDefaultItem>))
                    {
                        if (d.IsPublish == null)
                            continue;
                        if ((bool)d.IsPublish)
                        {
                            CommonToast t = new CommonToast();
                            t.Owner = parent;
                            t.ShowToastWarn("习题进行中，请收取后再解绑");
                            return;
                        }
                    }
                }
            }
            TextBlock text = sender as TextBlock;
            StudentInfoItem p = Tool.FindParent<StudentInfoItem>(text);
            mappingInfo tempInfo = new mappingInfo();
            string macstr = "";
            if (mapStatus != null)
            {
                List<mappingInfo> list = new List<mappingInfo>(mapStatus.Values);
                int len = list.Count;
                for (int i = 0; i < len; i++)
                {
                    mappingInfo d = list[i];
                    if (d.userid == p._userid)
                    {
                        tempInfo.index = d.index;
                        tempInfo.uid = d.uid;
                        tempInfo.username = d.username;
                        tempInfo.avator = d.avator;
                        tempInfo.userid = d.userid;
                        tempInfo.awarded = d.awarded;
                        tempInfo.maxAward = d.maxAward;
                        tempInfo.macStr = null;
                        tempInfo.connectType = CONNECT_TYPE.UNCONNECT;
                        if (!string.IsNullOrEmpty(d.macStr))
                        {
                            mappingManager.dicAlreadyMappingRef.Remove(d.macStr);
                        }
                        macstr = d.macStr;
                        break;
                    }
                }
            }

            // If no student in mapStatus has the item's userid, nothing is changed.
            if (string.IsNullOrEmpty(tempInfo.uid))
                return;

            mappingManager.dicMappingRef[tempInfo.uid] = tempInfo;
            DelSQLite(tempInfo.userid);

            if (nomatchList.Contains(tempInfo))
                return;
            nomatchList.Add(tempInfo);

            // An offline student's MAC is not returned to the free list; only the online branch
            // below frees the pad and renames it.
            foreach (mappingInfo d in offlineList)
            {
                if (d.uid == tempInfo.uid)
                {
                    offlineList.Remove(d);
                    offlineNum.Text = (Convert.ToInt32(offlineNum.Text) - 1).ToString();
                    ShowList(offlineStudentView);
                    break;
                }
            }

            // For an online student the MAC goes back to the free list and the device name is
            // reset, so the pad shows up again in pickers.
            foreach (mappingInfo d in onlineList)
            {
                if (d.uid == tempInfo.uid)
                {
                    onlineList.Remove(d);
                    mappingManager.unMappingMacList.Add(macstr);
                    mappingManager.SetDeviceName(macstr, "未匹配");
                    onlineNum.Text = (Convert.ToInt32(onlineNum.Text) - 1).ToString();
                    ShowList(onlineStudentView);
                    break;
                }
            }
            // The unmatched count rises by one whichever list the student left.
            noMatchNum.Text = (Convert.ToInt32(noMatchNum.Text) + 1).ToString();
        }

        #endregion

        #region

        /// <summary>
        /// Click on a reward button. It is skipped while Reward_TouchLeave is running, so a tap
        /// does not open the reward twice.
        /// </summary>
        private void Reward_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (!bRewardTouchLeave)
            {
                DoReward(sender, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Opens the personal reward pop-up next to the button, at most once per 800 ms. For
        /// example, taps at 1000 and 1500 ms give span 500, so the second is ignored. nLastTime is
        /// updated before the Button check, so a non-button sender also starts the wait.
        /// </summary>
        private void DoReward(object sender, RoutedEventArgs e)
        {
            UInt64 now = Tool.GetMilliSecondTimeStamp();
            UInt64 span = now - nLastTime;
            if (span > 800)
            {
                nLastTime = now;
                
                Button btn = sender as Button;
                if (btn == null)
                    return;

                btn.Background = new SolidColorBrush(Color.FromRgb(98, 169, 254));
                btn.Foreground = new SolidColorBrush(Colors.White);
                
                // The position is this control's offset in the host window plus the button's
                // offset in CatchPoint, shifted 235 left and 30 down. For example, (300,200) and
                // (400,50) give px 465 and py 280.
                Point backpoint = this.TranslatePoint(new Point(0, 0), parent);
                StudentInfoItem p = Tool.FindParent<StudentInfoItem>(btn);
                Point pos = btn.TranslatePoint(new Point(0, 0), CatchPoint);

                // The reward acts on the view model bound to the button's StudentInfoItem.
                StudentInfoViewModel vm = p.DataContext as StudentInfoViewModel;

                FlagInputParam param = new FlagInputParam();
                param.vm = vm;
                param.px = backpoint.X + pos.X - 235;
                param.py = backpoint.Y + pos.Y + 30;
                param.typeId = "1";
                param.typeName = "个人奖励";
                param.imgDirection = ImgDirection.RIGHT;
                param.nOperate = RewardType.Personal;
                // The pop-up gets the button and is owned by the host window.
                FlagTipsControl tips = new FlagTipsControl(param, btn);
                tips.parent.Owner = parent;
            }
        }

   
        /// <summary>
        /// 奖励触碰按下
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reward_TouchDown(object sender, RoutedEventArgs e)
        {
            // Records a touch start so that the following TouchLeave runs the reward.
            bRewardTouchDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// 奖励触碰
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reward_TouchLeave(object sender, RoutedEventArgs e)
        {
            // bRewardTouchLeave stays true for the whole DoReward call, so mouse and unbind
            // handlers raised meanwhile back off.
            bRewardTouchLeave = true;
            if (bRewardTouchDown)
            {
                bRewardTouchDown = false;

                DoReward(sender, e);
            }
            bRewardTouchLeave = false;
            e.Handled = true;
        }

        /// <summary>
        /// Ignored while a touch on an unbind button is down or a touch reward is being handled, so
        /// one touch is not handled twice.
        /// </summary>
        private void Untying_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bTouchdown || bRewardTouchLeave)
                return;
            e.Handled = true;
            Untying(sender);
        }

        #endregion

        #region

        /// <summary>
        /// Selects the online tab: it highlights its header, shows only its panel, rebuilds it, and
        /// sets the selection flags read by the timer.
        /// </summary>
        private void OnlineStyle()
        {
            online.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            onlineBorder.Background = new SolidColorBrush(Color.FromRgb(0, 193, 138));
            noMatch.Foreground = offline.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
            noMatchBorder.Background = offline.Background = new SolidColorBrush(Color.FromRgb(231, 231, 231));
            onlineStudent.Visibility = Visibility.Visible;
            offlineStudent.Visibility = Visibility.Collapsed;
            noMatchStudent.Visibility = Visibility.Collapsed;
            noStudent.Visibility = Visibility.Collapsed;
            ShowList(onlineStudentView);
            onlineBtnMouseDown = true;
            offlineBtnMouseDown = false;
            noMatchBtnMouseDown = false;
        }

        /// <summary>
        /// Skipped while a touch on this tab is down; the touch path selects on TouchLeave.
        /// </summary>
        private void online_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bOnlineTouchDown)
                return;
            e.Handled = true;
            OnlineStyle();
        }

        /// <summary>
        /// Selects the offline tab in the same way as OnlineStyle.
        /// </summary>
        private void OfflineStyle()
        {
            offline.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            offline.Background = new SolidColorBrush(Color.FromRgb(0, 193, 138));
            online.Foreground = noMatch.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
            noMatchBorder.Background = onlineBorder.Background = new SolidColorBrush(Color.FromRgb(231, 231, 231));
            onlineStudent.Visibility = Visibility.Collapsed;
            offlineStudent.Visibility = Visibility.Visible;
            noMatchStudent.Visibility = Visibility.Collapsed;
            noStudent.Visibility = Visibility.Collapsed;
            ShowList(offlineStudentView);
            onlineBtnMouseDown = false;
            offlineBtnMouseDown = true;
            noMatchBtnMouseDown = false;
        }

        private void offline_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bOfflineTouchDown)
                return;
            e.Handled = true;
            OfflineStyle();
        }

        /// <summary>
        /// Selects the unmatched tab in the same way as OnlineStyle.
        /// </summary>
        private void NomatchStyle()
        {
            noMatch.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            noMatchBorder.Background = new SolidColorBrush(Color.FromRgb(0, 193, 138));
            online.Foreground = offline.Foreground = new SolidColorBrush(Color.FromRgb(102, 102, 102));
            onlineBorder.Background = offline.Background = new SolidColorBrush(Color.FromRgb(231, 231, 231));
            onlineStudent.Visibility = Visibility.Collapsed;
            offlineStudent.Visibility = Visibility.Collapsed;
            noMatchStudent.Visibility = Visibility.Visible;
            noStudent.Visibility = Visibility.Collapsed;
            ShowList(noMatchStudentView, true);
            onlineBtnMouseDown = false;
            offlineBtnMouseDown = false;
            noMatchBtnMouseDown = true;
        }

        private void noMatch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bNoMatchTouchDown)
                return;
            e.Handled = true;
            NomatchStyle();
        }

        /// <summary>
        /// A click anywhere on the control closes the pad picker. last becomes null, so the next
        /// Match click opens a picker.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            nomacthPanel.Children.Remove(w);
            last = null;
            e.Handled = true;
        }

        /// <summary>
        /// Clicks on an unmatched item close the picker unless the pointer is over its Match
        /// button, which Match handles itself.
        /// </summary>
        private void nomatchItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            StudentInfoItem item = sender as StudentInfoItem;
            if (!item.match.IsMouseOver)
            {
                nomacthPanel.Children.Remove(w);
                last = null;
            }
        }

        #endregion

        //===============================统一瓦滚动底部事件=========================
        public bool IsVerticalScrollBarAtButtom(ScrollViewer s)
        {
            // True when the view is scrolled away from the top and offset + viewport equals the
            // extent exactly, or when the bar is Disabled or Hidden. For example, 300 + 400 = 700
            // gives true; at offset 0 with Auto visibility it is false.
            bool isAtBottom = false;
            double offset = s.VerticalOffset;
            double viewport = s.ViewportHeight;
            double extent = s.ExtentHeight;
            if (offset != 0)
            {
                if (offset + viewport == extent)
                {
                    isAtBottom = true;
                }
                else
                {
                    isAtBottom = false;
                }
            }
            else
            {
                isAtBottom = false;
            }
            if (s.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
            {
                isAtBottom = true;
            }
            if (s.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                isAtBottom = true;
            }
            return isAtBottom;
        }

        /// <summary>
        /// At the bottom, shows the "no more" footer of whichever tab is visible. This method only
        /// ever shows the footers, never hides them.
        /// </summary>
        private void _ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer s = sender as ScrollViewer;
            if (IsVerticalScrollBarAtButtom(s))
            {
                if (noMatchStudent.Visibility == Visibility.Visible)
                    noMatchnoMore.Visibility = Visibility.Visible;
                if (onlineStudent.Visibility == Visibility.Visible)
                    onNoMore.Visibility = Visibility.Visible;
                if (offlineStudent.Visibility == Visibility.Visible)
                    offNoMore.Visibility = Visibility.Visible;
            }
        }

        //=========================================================================

        private void s_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so that ancestors' handlers for the same routed event skip
            // it.
            e.Handled = true;
        }

        /// <summary>
        /// Marks the touch handled so that ancestors' handlers for the same routed event skip it.
        /// </summary>
        private void g_touchdown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handling boundary feedback stops WPF from moving the window when a touch scroll hits its
        /// end.
        /// </summary>
        private void Views_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Set by the tab TouchDown handlers; the tab's mouse handler skips while its flag is set,
        /// and the tab is selected on TouchLeave.
        /// </summary>
        private bool bOfflineTouchDown = false;
        private bool bOnlineTouchDown = false;
        private bool bNoMatchTouchDown = false;

        /// <summary>
        /// Touch start on the offline tab header.
        /// </summary>
        private void offline_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bOfflineTouchDown = true;
        }

        /// <summary>
        /// Selects the offline tab only if TouchDown came first, then resets the flag.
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

        /// <summary>
        /// Touch start on the online tab header.
        /// </summary>
        private void online_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bOnlineTouchDown = true;
        }

        /// <summary>
        /// Selects the online tab only if TouchDown came first, then resets the flag.
        /// </summary>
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
        /// Touch start on the unmatched tab header.
        /// </summary>
        private void noMatch_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            bNoMatchTouchDown = true;
        }

        /// <summary>
        /// Selects the unmatched tab only if TouchDown came first, then resets the flag.
        /// </summary>
        private void noMatch_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            if (bNoMatchTouchDown)
            {
                NomatchStyle();
            }
            bNoMatchTouchDown = false;
        }
    }
}
