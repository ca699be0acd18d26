/*
 * Shows one student's handwritten answer in a full window, hosting either a handwriting control or
 * a replay control in its grid and switching between them through GoJump. The constructor asks
 * ShadeMaskTool to add the strokes saved for this ansId and uid to windowInkcanvas, sets up the
 * control bar and routes its select, pen and eraser clicks to DrawGroup. It then builds both child
 * controls from the points list and sends a message to hide the draw group. Window_Loaded scales
 * the layout to the screen and inserts the handwriting control. CallReturn saves the canvas
 * strokes, notifies listeners and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using CefSharp;
using CefSharp.Wpf;
using FendaRio.views;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// MaxHandWriteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaxHandWriteWindow : Window ,IWindowWithBar 
    {
        private RbControlManager mana = RbControlManager.CreateInstance();
        List<Object> allpoints = new List<Object>();//该学生该题所有步骤信息集合
        /// <summary>
        /// Result strokes, taken from the last entry of allpoints. The cast uses as, so this
        /// becomes null when that entry is not a List&lt;RobotPoint&gt;, and it stays an empty list
        /// when points is empty.
        /// </summary>
        List<RobotPoint> rbResultPoint = new List<RobotPoint>();
        private string strStuName;
        MaxHandWriteControl handwriteCon = null;
        MaxReplayControl replayCon = null;
        /// <summary>
        /// Progress view model of the current handwriting control, bound as DataContext of the
        /// control bar's progress element; it is replaced whenever a new handwriting control is
        /// built.
        /// </summary>
        private ProgressValueViewModel v = null;
        private string m_ansId = "";
        private string m_uid = "";

        public MaxHandWriteWindow(string ansId, string uid, List<Object> points)
        {
            InitializeComponent();
            WindowManager.RegisterWindow(WindowManager.PageType.kMaxHandwriteWindow, this);
            this.m_ansId = ansId;
            this.m_uid = uid;

            ShadeMaskTool.MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, m_ansId, m_uid, ref windowInkcanvas);

            // Runs before the control bar is configured; when the guide is shown it collapses the
            // control bar until the guide closes.
            ShowExpandGuider();

            this.controlBar.SetParent(this);
            controlBar.Styletype = (uint)(StyleType.SELECT | StyleType.PEN | StyleType.ERASER | StyleType.RETURN);
            // The same style flags and order string are applied again in GoJump when switching
            // back to handwriting.
            controlBar.Sort("0123465");

            controlBar.evClickSelect += new ControlBar.EventClickReduce(CallSelect);
            controlBar.evClickPen += new ControlBar.EventClickReduce(CallPen);
            controlBar.evClickEraser += new ControlBar.EventClickReduce(CallErase);

            // strStuName stays null when uid is empty or has no entry in dicMappingRef, and that
            // null is passed on to both child controls.
            if (!string.IsNullOrEmpty(uid))
            {
                if (mana.dicMappingRef.ContainsKey(uid))
                {
                    this.strStuName = mana.dicMappingRef[uid].username;
                }
            }
            // Stores the caller's list reference, not a copy; a null points list throws on the
            // Count check below.
            this.allpoints = points;
            if (allpoints.Count >= 1)
            {
                rbResultPoint = allpoints[allpoints.Count - 1] as List<RobotPoint>;
            }

            // Built here but added to the grid only in Window_Loaded, after the layout has been
            // scaled.
            handwriteCon = new MaxHandWriteControl(this,this.strStuName,rbResultPoint);
            handwriteCon.Height = this.grid.Height;
            handwriteCon.jump = new MaxHandWriteControl.GoJump(GoJump);

            replayCon = new MaxReplayControl(this.strStuName, allpoints);
            replayCon.Height = this.grid.Height;
            replayCon.jump = new MaxReplayControl.GoJump(GoJump);

            CmdMessagePack msg = new CmdMessagePack(this.GetType(), typeof(WindowCourse), "", "hidden");
            Messenger.Default.Send<CmdMessagePack>(msg, "HIDEDRAWGROUP");
        }

        /// <summary>
        /// Invoked by CallReturn before the window closes.
        /// </summary>
        public delegate void NotifyVisible();
        public NotifyVisible notifyVisible;

        public delegate void ModifyProgress(double dvalue);
        public ModifyProgress mdyPro;

        /// <summary>
        /// Receives 0 when the replay view is shown and 1 when the handwriting view is shown or the
        /// window returns.
        /// </summary>
        public delegate void ExpandTime(int nNormal);
        public ExpandTime expand;


        public void CallSelect()
        {
            DrawGroup.CallSelect(this.windowInkcanvas);
        }

        public void CallPen()
        {
            DrawGroup.CallPen(this.windowInkcanvas, this.controlBar, this);
        }

        public void CallErase()
        {
            DrawGroup.CallErase(windowInkcanvas, controlBar, this,this);
        }

        /// <summary>
        /// Both child controls call this through their jump delegate. Any message first hides the
        /// progress element and sets the current progress to 100; only "go_replay" and
        /// "go_handwrite" then change the grid content.
        /// </summary>
        public void GoJump(string msg)
        {
            this.controlBar.progress.Visibility = System.Windows.Visibility.Hidden;
            this.controlBar.progress.ModifyOpactity();
            if (this.v != null) v.ProValue = 100;

            if (msg == "go_replay")
            {
                // The grid holds a single view at a time, so it is cleared before the other
                // control is added.
                this.grid.Children.Clear();
                replayCon.Height = this.grid.Height;
                this.grid.Children.Add(replayCon);
                // 在回放视频播放的时候隐藏进度条按钮。
                Tool.RemoveStyleTypeWithSorted(controlBar, StyleType.EXPAND, "0123456");

                if (this.expand != null) expand(0);
            }
            else if (msg == "go_handwrite")
            {
                this.grid.Children.Clear();
                
                // A fresh handwriting control is created on every switch, so state held by the
                // previous instance is dropped and v is read again from the new one.
                handwriteCon = new MaxHandWriteControl(this, this.strStuName, rbResultPoint);
                handwriteCon.Height = grid.Height;
                handwriteCon.jump = new MaxHandWriteControl.GoJump(GoJump);
                if (handwriteCon != null)
                {
                    this.v = handwriteCon.v;
                }

                this.controlBar.progress.DataContext = v;
                this.grid.Children.Add(handwriteCon);
                this.controlBar.Styletype = (uint)(StyleType.SELECT | StyleType.PEN | StyleType.ERASER | StyleType.RETURN);
                this.controlBar.Sort("0123465");

                if (this.expand != null) expand(1);
            }
        }

        public void CallClose()
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }
        
        bool bLoad = false;
        double dDeviceHeith = 0;
        double dDeviceWidth = 0;
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bLoad)
            {
                return ;
            }
            // The layout is designed for 1920x1080 with 70 units taken off the height. On a
            // 1920x1080 screen dDeviceHeith is 1010, so a row of 100 becomes 100*1010/1080, about
            // 93.5, while the column keeps its width.
            dDeviceHeith = SystemParameters.PrimaryScreenHeight - 70;
            dDeviceWidth = SystemParameters.PrimaryScreenWidth;
            row1.Height = new GridLength(row1.Height.Value * dDeviceHeith / 1080);
            row2.Height = new GridLength(row2.Height.Value * dDeviceHeith / 1080);
            col1.Width = new GridLength(col1.Width.Value * dDeviceWidth / 1920);

            if (handwriteCon != null)
            {
                this.grid.Children.Add(handwriteCon);
            }
            if (handwriteCon != null)
            {
                this.v = handwriteCon.v;
            }

            // The progress element is bound and set to 100, then hidden through both zero opacity
            // and Collapsed, so it starts out invisible.
            this.controlBar.progress.Visibility = System.Windows.Visibility.Visible;
            this.controlBar.progress.DataContext = v;
            if (v != null) 
                this.v.ProValue = 100;
            this.controlBar.progress.Opacity = 0;
            this.controlBar.progress.Visibility = System.Windows.Visibility.Collapsed;

            // Eraser tip is a 44 by 44 ellipse on this canvas.
            windowInkcanvas.EraserShape = new EllipseStylusShape(44, 44);
           
        }

        public void CallReturn()
        {
            // The window is unregistered before listeners are notified and before it closes.
            WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxHandwriteWindow,false);
            if (notifyVisible != null)
            {
                notifyVisible();
            }

            if (expand != null) 
                expand(1);

            // Saved under the same type, ansId and uid that the constructor reads from, so
            // reopening this answer restores the annotations.
            GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_ansId, m_uid, this.windowInkcanvas.Strokes);
            Common.Tool.NotifyShowDrawGroup(this);
            this.Close();
        }

        public void CallMaxWindow()
        {
        }

        public void CallExpandWindow()
        {
            this.controlBar.ShowExpandProgress();
        }
         
        public void CallPublish()
        {
        }

        
        public void CallRotate()
        {
        }

        /// <summary>
        /// Returns true when the logged-in account is not found in the local SQLite table, so the
        /// guide appears only for accounts that are not yet recorded there.
        /// </summary>
        bool FirstScale()
        {
            RetUserInfo userInfo = App.publicUserData.userInfo;
            SQLiteData sqLite = new SQLiteData();

            // 打开或者创建数据库
            sqLite.OpenSQLite("");

            // 查看数据库中是否存在这个账号
            int nExist = sqLite.TeacherOper_SelectExistAccountTable(userInfo.data.userAccount);
            int bGuide = (nExist == 0) ? 0 : 1;

            return bGuide == 0;
        }

        /// <summary>
        /// Paging is not available in this window; both directions report the same status built
        /// from false, -1 and -1.
        /// </summary>
        public System.Tuple<bool, int, int> CallPrePage()
        {
            return Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        public System.Tuple<bool, int, int> CallNextPage()
        {
            return Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        /// <summary>
        /// A touch shows the pen cursor only if the canvas currently has no cursor or a hidden one,
        /// so a cursor that is already set is kept.
        /// </summary>
        private void WindowInkcanvas_TouchDown(object sender, TouchEventArgs e)
        {

            if (this.windowInkcanvas.Cursor == null || this.windowInkcanvas.Cursor == System.Windows.Input.Cursors.None)
                this.windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
        }

        /// <summary>
        /// Hides the cursor once the touch leaves the canvas, which lets the next TouchDown bring
        /// back the pen cursor.
        /// </summary>
        private void WindowInkcanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            this.windowInkcanvas.Cursor = Cursors.None;
        }

        private void WindowInkcanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.windowInkcanvas.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// A left press turns a null or Arrow cursor into the pen cursor, undoing the Arrow that
        /// MouseUp sets.
        /// </summary>
        private void WindowInkcanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (this.windowInkcanvas.Cursor == null || this.windowInkcanvas.Cursor == System.Windows.Input.Cursors.Arrow)
                    this.windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
            }
        }

        /// <summary>
        /// The guide control sits in the guider panel with the control bar hidden; closeGuider,
        /// raised by the guide's CloseGuider event, shows the control bar again.
        /// </summary>
        void ShowExpandGuider()
        {
            if (FirstScale())
            {
                this.guider.Visibility = System.Windows.Visibility.Visible;
                WebScaleControl web = new WebScaleControl();
                web.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                web.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                web.CloseGuider += new WebScaleControl.Close(closeGuider);
                this.guider.Children.Add(web);
                this.controlBar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        void closeGuider()
        {
            this.guider.Visibility = System.Windows.Visibility.Collapsed;
            this.controlBar.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
