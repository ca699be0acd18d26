/*
 * A full-screen window for drawing ink over a task, opened from either a small writing control or
 * a choice window. The constructor picks the mode: with a small control it shows the writing view,
 * and with only a choice window it registers with WindowManager, shows the choice view and routes
 * the bar's progress changes to that window. Strokes are restored from the shade mask on open,
 * saved when handed back to the small view, and cleared on close. One static instance points at
 * the open window until its Closed event.
 */
using System;
using System.Windows;
using FendaRio.views;
using FendaRio.Controls.TempItems.WritingSubject;
using FendaRio.Common;
using FendaRio.PaperPen.processsBar;
using FendaRio.ViewModel;
using System.Windows.Controls;
using System.Windows.Ink;

namespace FendaRio.Controls.TempItems.WritingSubject {
    /// <summary>
    /// MaxWritingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaxWritingWindow : Window, IWindowWithBar {

        SubjectStatus isPublish = SubjectStatus.PUSH;
        /// <summary>
        /// Setting PULL makes the bar show REPUSH and setting PUSH shows PUSH; any other value only
        /// changes the field, which CallPublish reads to choose between pull and restart.
        /// </summary>
        public SubjectStatus IsPublish {
            get{
                return isPublish;
            }
            set{
                isPublish = value;
                if (isPublish == SubjectStatus.PUSH) {
                    controlBar.SetPushOrPullStatus(SubjectStatus.PUSH);
                } else if(isPublish==SubjectStatus.PULL) {
                    controlBar.SetPushOrPullStatus(SubjectStatus.REPUSH);
                }
            }
        }
         /// <summary>
         /// Set only by the two-argument constructor and cleared on Closed, so GetCurrentInstance
         /// returns null after closing or for a window built with the parameterless constructor.
         /// </summary>
         private static MaxWritingWindow instance = null;

         public static MaxWritingWindow GetCurrentInstance() {
             return instance;
         }
  
         private void SetCurrentInstance(MaxWritingWindow inst) {
             instance = inst;
         }
  
         public static void ResetCurrentInstance() {
             instance = null;
         }
        private PenWritingControl _minControl = null;
        private ITempSubject penChoiceWin = null;
        /// <summary>
        /// Answer id taken from the small control if there is one, else from the choice window; it
        /// keys the saved strokes in GlobalDetailShadeMask.
        /// </summary>
        private String m_ansId = "";        
        /// <summary>
        /// Filled in Window_Loaded as screen height minus 56 and screen width; ResetControlBar
        /// reuses the width to re-centre the bar.
        /// </summary>
        private double dDeviceHeith = 0;
        private double dDeviceWidth = 0;
        /// <summary>
        /// Keeps the proportional resizing in Window_Loaded to a single run, since repeated loads
        /// would shrink the elements again.
        /// </summary>
        private bool bLoad = false;

        public MaxWritingWindow() {
            InitializeComponent();
        }

        public MaxWritingWindow(PenWritingControl minControl, ITempSubject choiceWin) {
            InitializeComponent();
            _minControl = minControl;
            penChoiceWin = choiceWin;
            SetCurrentInstance(this);
            this.Closed += delegate {
                ResetCurrentInstance();
            };
            // The small control wins when both are given; only the choice-window mode registers
            // with WindowManager.
            if (minControl != null) {
                m_ansId = minControl.GetAnsId();
            } else if (null != choiceWin) { 
                WindowManager.RegisterWindow(WindowManager.PageType.kMaxTempWritingWindow, this);
                m_ansId = choiceWin.GetAnsId();
            }
            // Restores strokes saved earlier for this answer id and window type, so a reopened
            // window shows the previous ink.
            ShadeMaskTool.MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, m_ansId, GetType().ToString(), ref windowInkcanvas);

            controlBar.SetParent(this);
            controlBar.SetMinPic();
            controlBar.SetBorderRadious();
            // Small-control mode only picks a dark bar style; every other case, including both
            // arguments null, takes the choice-view layout.
            if (_minControl != null && penChoiceWin == null) {
                //作答界面控制条深色模式
                controlBar.Styletype = 15585u;
            } else { 
                WindowState = WindowState.Normal;
                //作文界面控制条深色模式
                controlBar.Styletype = 15841u;

                controlBar.Sort("01234657");
                WriteView.Visibility = Visibility.Collapsed;
                choiceView.Visibility = Visibility.Visible;
                // Leaves 56 pixels at the bottom of the primary screen, matching the size
                // Window_Loaded sets.
                this.Height = SystemParameters.PrimaryScreenHeight-56;
                this.Width = SystemParameters.PrimaryScreenWidth;
                // Progress changes reach the choice window through ExpandValueChange; the view
                // model starts at 150.
                controlBar.progress.changeNotify = ExpandValueChange;
                ProgressValueViewModel progress = new ProgressValueViewModel();
                controlBar.progress.DataContext = progress;
                progress.ProValue = 150;

            }
            controlBar.SetPushOrPullStatus(SubjectStatus.PUSH);
            controlBar.evClickSelect += new ControlBar.EventClickReduce(CallSelect);
            controlBar.evClickPen += new ControlBar.EventClickReduce(CallPen);
            controlBar.evClickEraser += new ControlBar.EventClickReduce(CallErase);
            
        }

        /// <summary>
        /// Does nothing in small-control mode, where no choice window exists.
        /// </summary>
        private void ExpandValueChange(double value) {
            if (penChoiceWin != null) {
                penChoiceWin.OnExpandValueChange(value);
            }
        }

        /// <summary>
        /// Device sizes are read on every load, but scaling runs only on the first one.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            dDeviceHeith = SystemParameters.PrimaryScreenHeight-56;
            dDeviceWidth = SystemParameters.PrimaryScreenWidth;
            if (bLoad) return;
                bLoad = true;

            // Widths are designed for a 1920-wide screen and heights for 1024; a 400-wide column
            // on a 1280-wide screen becomes 400 × 1280 / 1920 ≈ 266.7.
            cardcol1.Width = new GridLength(cardcol1.Width.Value * dDeviceWidth / 1920);
            splitcard.Width = new GridLength(splitcard.Width.Value * dDeviceWidth / 1920);
            // Centres the bar horizontally, 10 pixels above the bottom of the canvas.
            Canvas.SetLeft(controlBar, dDeviceWidth / 2 - controlBar.ActualWidth / 2);
            Canvas.SetBottom(controlBar, 10);
            windowInkcanvas.EraserShape = new EllipseStylusShape(44, 44);
            this.Width = dDeviceWidth;
            this.Height = dDeviceHeith;
            noSubmitpanel.Height = (noSubmitpanel.Height) * (dDeviceHeith) / 1024;
            noSubmitpanel.Width = (noSubmitpanel.Width) * (dDeviceWidth) / 1920;

            ViewCanvas.Width = (ViewCanvas.Width ) * (dDeviceWidth) / 1920;

        }

        public void CallSelect() {
            DrawGroup.CallSelect(windowInkcanvas);
        }

        public void CallPen() {
            DrawGroup.CallPen(windowInkcanvas, controlBar, this);
        }

        public void CallErase() {
            DrawGroup.CallErase(windowInkcanvas,controlBar,this,this);
        }

        /// <summary>
        /// Clears both the visible strokes and the saved copy, so the next open starts blank. In
        /// small-control mode the window stays open and only hides the canvas; in choice mode it
        /// unregisters and closes. When both are set, both branches run.
        /// </summary>
        public void CallClose() {
            Tool.NotifyShowDrawGroup(this);
            windowInkcanvas.Strokes.Clear();
            GlobalDetailShadeMask.ClearByKey(DetailShadeMaskType.PENSONDAL_DETAIL, m_ansId);
			if (_minControl != null) {
                _minControl.OnClose();
                ResetControlBar();
            }
            if (penChoiceWin != null) {
                WindowManager.UnRegisterWindow(
                       WindowManager.PageType.kMaxTempWritingWindow, false);
                penChoiceWin.CloseWin();
                this.Close();
            }
            Tool.ReSetTimeOwner();
        }

        public void CallRotate() { 
        
        }

        public void CallReturn() {


        }

        public Tuple<bool, int, int> CallPrePage(){ return null; }

        public Tuple<bool, int, int> CallNextPage() { return null; }

        /// <summary>
        /// Leaves drawing mode, hides the ink canvas and puts the bar back in the bottom centre.
        /// </summary>
        private void ResetControlBar() {
            controlBar.CancelDrawGroup();
            windowInkcanvas.Visibility = Visibility.Hidden;
            Canvas.SetLeft(controlBar, dDeviceWidth / 2 - controlBar.ActualWidth / 2);
            Canvas.SetBottom(controlBar, 10);
        }

        /// <summary>
        /// Saves the current strokes for the answer id before handing control back, so reopening
        /// restores them.
        /// </summary>
        public void CallMaxWindow() {
            Tool.NotifyShowDrawGroup(this);
            GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, m_ansId, GetType().ToString(), windowInkcanvas.Strokes);            
            if (_minControl != null) {
                _minControl.OnMin();
                ResetControlBar();
            }
            if (penChoiceWin != null) {
                WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxTempWritingWindow, false);
                // Moves the browser element out of this window's choice view into the choice
                // window's own container, shows that window topmost, then closes this one.
                controlBar.progress.bar.Value = 100;
                UIElement ele = Tool.FindBroswerByName(choiceView, "webBrowser");
                choiceView.Children.Remove(ele);
                if (penChoiceWin is PenRandomChoiceHadPublish) {
                    PenRandomChoiceHadPublish pencho = penChoiceWin as PenRandomChoiceHadPublish;
                    pencho.PullView.Children.Add(ele);
                    pencho.Visibility = Visibility.Visible;
                    Tool.SetTimeTopmost(pencho);
                } else if (penChoiceWin is PractisingSubject) {
                    PractisingSubject pracsub = penChoiceWin as PractisingSubject;
                    pracsub.grid.Children.Add(ele);
                    pracsub.Visibility = Visibility.Visible;
                    Tool.SetTimeTopmost(pracsub);
                }
                this.Close();
            }
        }

        /// <summary>
        /// Choice mode restarts the choice window and closes. Otherwise the current isPublish
        /// decides: PUSH asks the small control to pull and PULL restarts it. This method never
        /// changes isPublish itself.
        /// </summary>
        public void CallPublish() {
            if (penChoiceWin != null) {
                WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxTempWritingWindow, false);
                penChoiceWin.ReSatrt();
                Tool.NotifyShowDrawGroup(this);
                Close();
            } else { 
                if (_minControl == null) return;
                if (isPublish == SubjectStatus.PUSH) {
                    if (_minControl != null) {
                        _minControl.OnPull();
                    }
                } else if (isPublish == SubjectStatus.PULL) {
                    Tool.NotifyShowDrawGroup(this);
                    if (_minControl != null) {
                        _minControl.OnRestart();
                    }
                }
            }
        }

        public void CallExpandWindow() {
            controlBar.ShowExpandProgress();
        }

        #region 加载光标

        /// <summary>
        /// Touch marks an idle canvas with Cursors.None, so a touch down swaps None or null for the
        /// pen cursor and a touch leave restores None.
        /// </summary>
        private void WindowInkcanvas_TouchDown(object sender, System.Windows.Input.TouchEventArgs e) {
            if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == System.Windows.Input.Cursors.None)  windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
        }

        private void WindowInkcanvas_TouchLeave(object sender, System.Windows.Input.TouchEventArgs e) {
            windowInkcanvas.Cursor = System.Windows.Input.Cursors.None;
        }

        /// <summary>
        /// Mouse input marks idle with Arrow instead: mouse up sets Arrow, and a left-button press
        /// swaps Arrow or null for the pen cursor.
        /// </summary>
        private void WindowInkcanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            windowInkcanvas.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void WindowInkcanvas_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == System.Windows.Input.Cursors.Arrow) windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
            }
        }
        #endregion

    }
}
