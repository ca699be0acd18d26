/*
 * Shows one image full screen with zoom, pan, rotation and an ink layer, driven by a control bar
 * and by mouse and touch input. Button zoom moves scaleMultiple through fixed levels and applies
 * it in ScaleStar. A two-finger pinch sets the same scale transform continuously, clamped to 1–4.
 * Both paths report the factor back to the bar. Mouse or one-finger drags add to the translation,
 * except in bands near the screen edges. Touch-downs are pushed onto a static stack that the pinch
 * handler drains to find its centre, so those two handlers must stay in step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FendaRio.views
{
    /// <summary>
    /// MaxImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaxImageWindow : Window, IWindowWithBar
    {
        /// <summary>
        /// The mouse coordinates
        /// </summary>
        public struct POINT
        {
            /// <summary>
            /// Two 32-bit fields in declared order, the layout GetCursorPos fills with the cursor's
            /// screen coordinates in pixels.
            /// </summary>
            public int X;

            public int Y;

            public POINT(int x, int y)

            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// 模拟鼠标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetCursorPos")]
        public static extern void SetCursorPos(int x, int y);

        /// <summary>
        /// Returns false when the position can't be read, and both drag handlers then skip that
        /// move.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);//获取鼠标位置的函数

        /// <summary>
        /// Current zoom factor, kept between 1.0 and 4.0 by both the step buttons and the clamped
        /// pinch, and passed by ref to the control bar after every change.
        /// </summary>
        private double scaleMultiple = 1.0;
        /// <summary>
        /// Running total of applied rotation in degrees. CallRotate lowers it by 90 each time, so
        /// it runs 0, -90, -180 and so on, and its remainder by 180 tells whether the image
        /// currently lies sideways.
        /// </summary>
        private int starRotate;

        /// <summary>
        /// Touch-down positions relative to the image, newest on top. Canvas_TouchDown fills it and
        /// the pinch handler empties it. Being static, it is shared by every instance of this
        /// window.
        /// </summary>
        public static System.Collections.Generic.Stack<Point> pointList = new System.Collections.Generic.Stack<Point>();

        /// <summary>
        /// The points last popped from pointList, in pop order. Later pinch deltas reuse them when
        /// no new touch-downs are queued.
        /// </summary>
        public static System.Collections.Generic.List<Point> usedList = new System.Collections.Generic.List<Point>();

        /// <summary>
        /// Screen size used for the edge bands, the pinch centre, and the image height at the
        /// current zoom. dActualHeight stays 0 until ScaleStar or the first pinch delta sets it.
        /// </summary>
        private double dDeviceHeith, dDeviceWidth, dManipulationOrigin_x, dManipulationOrigin_y, dActualHeight, dActualWidth;
        /// <summary>
        /// 触控点数量
        /// </summary>
        private int deviceCount;

        private bool isMouseLeftButtonDown = false; //是否跟随鼠标(鼠标左键一直按住)
        /// <summary>
        /// Press position relative to the image. It is not updated during moves, so each move adds
        /// the offset between the current position and this point.
        /// </summary>
        private Point previousMousePoint = new Point(0, 0); //鼠标点下位置
        private bool isTouchDown = false;	//是否跟随鼠标(手指是否点下去)
        private Point previousTouchPoint = new Point(0, 0);

        /// <summary>
        /// showPaintBrush picks one of two Styletype codes for the bar. The bar's reduce event is
        /// routed to ReduceImg, and the bar is first given the starting factor 1.0.
        /// </summary>
        public MaxImageWindow(bool showPaintBrush = true)
        {
            InitializeComponent();

            #region 标签条 控件相关

            this.controlBar.SetMinPic();
            this.controlBar.SetParent(this);
            this.controlBar.SetBorderRadious();
            if (showPaintBrush)
            {
                this.controlBar.Styletype = 16209;
            }
            else
            {
                this.controlBar.Styletype = 849;
            }

            this.controlBar.evClickReduce += ReduceImg;
            this.controlBar.SetExpandAndReduceBtn(ref scaleMultiple);

            this.controlBar.evClickSelect += this.CallSelect;
            this.controlBar.evClickPen += this.CallPen;
            this.controlBar.evClickEraser += this.CallErase;

            #endregion 标签条 控件相关
        }

        #region 标签条 绑定函数

        /// <summary>
        /// The drawing tools are handled by Common.DrawGroup on this window's ink canvas.
        /// </summary>
        public void CallSelect()
        {
            Common.DrawGroup.CallSelect(this.windowInkcanvas);
        }

        public void CallPen()
        {
            Common.DrawGroup.CallPen(this.windowInkcanvas, this.controlBar, this);
        }

        public void CallErase()
        {
            Common.DrawGroup.CallErase(this.windowInkcanvas, this.controlBar, this, this);
        }

        /// <summary>
        /// Takes no action in this window, and neither do CallMaxWindow and CallPublish.
        /// </summary>
        public void CallReturn()
        {
        }

        public void CallClose()
        {
            Close();
        }

        /// <summary>
        /// 原图 逆时针旋转90° 并适应窗口
        /// </summary>
        public void CallRotate()
        {
            // Each call appends a new rotation and a new scale to the group t, so earlier turns
            // and fits stay in effect and the group grows by two per call. Pan and zoom are reset
            // first, so the fit is worked out on the unzoomed image.
            System.Windows.Media.RotateTransform tmpRotate = new System.Windows.Media.RotateTransform();
            t.Children.Add(tmpRotate);
            trans.X = trans.Y = 0;
            this.scaleMultiple = 1.0;
            ScaleStar();
            double dTimes = 1f;
            // From upright or upside down (starRotate a multiple of 180), the image is about to
            // lie sideways, so its width is fitted to the screen height: a 2160-wide image on a
            // 1080-high screen gets dTimes 0.5. The else branch, starting from sideways, applies
            // the inverse ratio 2160 / 1080 = 2, which cancels the earlier 0.5 still in the group.
            if (starRotate % 180 == 0 || starRotate == 0)
            {
                if (this.img.Width > System.Windows.SystemParameters.PrimaryScreenHeight)
                {
                    dTimes = System.Windows.SystemParameters.PrimaryScreenHeight / this.img.Width;
                }
                else if (this.img.ActualHeight > System.Windows.SystemParameters.PrimaryScreenWidth)
                {
                    dTimes = System.Windows.SystemParameters.PrimaryScreenWidth / this.img.ActualHeight;
                }

                if (this.img.Height > System.Windows.SystemParameters.PrimaryScreenHeight)
                {
                    // An image taller than the screen is shifted by half its overflow. The shift
                    // is positive when starRotate is a multiple of 360 and negative otherwise; for
                    // Height 1280 on a 1080 screen it is 100.
                    double dPositiveOrNegative = (starRotate % 360 == 0 || starRotate == 0) ? 1 : -1;
                    trans.X = dPositiveOrNegative * (this.img.Height - System.Windows.SystemParameters.PrimaryScreenHeight) / 2;
                }
            }
            else
            {
                if (this.img.Width > System.Windows.SystemParameters.PrimaryScreenHeight)
                {
                    dTimes = this.img.Width / System.Windows.SystemParameters.PrimaryScreenHeight;
                }
                else if (this.img.ActualHeight > System.Windows.SystemParameters.PrimaryScreenWidth)
                {
                    dTimes = this.img.ActualHeight / System.Windows.SystemParameters.PrimaryScreenWidth;
                }
            }

            // Scale and rotation both pivot on the image centre. The rotation was added first, so
            // the group applies it before this scale. Its angle is set afterwards, which still
            // takes effect because the group holds the same object.
            t.Children.Add(new System.Windows.Media.ScaleTransform(dTimes, dTimes, this.img.Width / 2, this.img.Height / 2));

            tmpRotate.CenterX = this.img.Width / 2;
            tmpRotate.CenterY = this.img.Height / 2;
            tmpRotate.Angle = -90.0;

            starRotate -= 90;
        }

        /// <summary>
        /// Both page calls return the same status built from fixed arguments, and no paging is done
        /// here.
        /// </summary>
        public Tuple<bool, int, int> CallPrePage()
        {
            return Common.Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        public Tuple<bool, int, int> CallNextPage()
        {
            return Common.Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        public void CallMaxWindow()
        {
            // do nothing
        }

        public void CallPublish()
        {
            // do nothing
        }

        public void CallExpandWindow()
        {
            // Steps up to the next level in 1.25, 1.5, 2, 3, 4. A factor left between levels by a
            // pinch goes to the next one above, so 1.3 becomes 1.5 and 2.5 becomes 3. At 4 nothing
            // changes.
            if (this.scaleMultiple < 4)
            {
                if (this.scaleMultiple < 1.25) this.scaleMultiple = 1.25;

                else if (this.scaleMultiple < 1.5) this.scaleMultiple = 1.5;

                else if (this.scaleMultiple < 2) this.scaleMultiple = 2.0;

                else if (this.scaleMultiple < 3) this.scaleMultiple = 3.0;

                else this.scaleMultiple = 4.0;

                ScaleStar();
            }
        }

        #endregion 标签条 绑定函数

        #region 辅助函数

        /// <summary>
        /// 缩小图片
        /// </summary>
        private void ReduceImg()
        {
            // Steps down through the same levels. A pinch value between levels drops to the next
            // one below, so 2.5 becomes 2.0. Reaching 1.0 also clears the pan.
            if (this.scaleMultiple > 1.0)
            {
                if (this.scaleMultiple <= 1.25)
                {
                    this.scaleMultiple = 1.0;
                    trans.X = trans.Y = 0;
                }
                else if (this.scaleMultiple <= 1.5) this.scaleMultiple = 1.25;

                else if (this.scaleMultiple <= 2) this.scaleMultiple = 1.5;

                else if (this.scaleMultiple <= 3) this.scaleMultiple = 2.0;

                else this.scaleMultiple = 3.0;

                ScaleStar();
            }
        }

        private void ScaleStar()
        {
            // Button zoom pivots on the image centre, whereas the pinch pivots on the touch
            // centre.
            scale.CenterX = this.img.Width / 2;
            scale.CenterY = this.img.Height / 2;
            // dActualHeight is set to the zoomed height so that a later pinch continues from this
            // factor instead of from its own earlier value.
            scale.ScaleX = scale.ScaleY = this.scaleMultiple;

            /* ---  更改工具条按钮状态 */
            this.dActualHeight = this.scaleMultiple * this.img.ActualHeight;
            this.controlBar.SetExpandAndReduceBtn(ref scaleMultiple);
        }

        #endregion 辅助函数

        #region 界面事件

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window covers the primary screen's full width and all but 56 units of its
            // height, from the top-left corner. The same height is kept in dDeviceHeith for the
            // edge bands.
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight - 56;
            this.Top = 0;
            this.Left = 0;

            this.dDeviceHeith = System.Windows.SystemParameters.PrimaryScreenHeight - 56;

            dDeviceWidth = System.Windows.SystemParameters.PrimaryScreenWidth;

            this.windowInkcanvas.EraserShape = new System.Windows.Ink.EllipseStylusShape(44, 44);
            // The bar is centred by its own centre, which needs its width after layout.
            Canvas.SetLeft(controlBar, dDeviceWidth / 2 - controlBar.ActualWidth / 2);
        }

        #region 手热式图片处理

        private void UserControl_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Cleared when a gesture ends; the next pinch delta sets it again before using it.
            dManipulationOrigin_x = 0;
            dManipulationOrigin_y = 0;
        }

        private void UserControl_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Single-finger manipulation is switched off. The contact count recorded here is what
            // Canvas_TouchMove checks for its one-finger drag.
            e.IsSingleTouchEnabled = false;
            deviceCount = e.Manipulators.Count();

            if (deviceCount < 2)
            {
            }
        }

        private void UserControl_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            deviceCount = e.Manipulators.Count();

            // On the first delta before any zoom has been set, the tracked height starts from the
            // unzoomed image height.
            if (this.dActualHeight == 0.0)
            {
                this.dActualHeight = this.img.ActualHeight;
                this.dActualWidth = this.img.Width;
            }

            // One contact doesn't zoom; that case is left to the drag in Canvas_TouchMove.
            if (deviceCount < 2)
            {
                return;
            }
            dManipulationOrigin_x = e.ManipulationOrigin.X;
            dManipulationOrigin_y = e.ManipulationOrigin.Y;

            // Choosing the center: with enough queued touch-downs, pop the newest deviceCount and
            // average them, dropping the older ones of touches already ended. Otherwise reuse the
            // newest deviceCount from usedList. Failing both, keep ManipulationOrigin. Example:
            // (100,200) and (300,400) give (200,300).
            if (deviceCount <= pointList.Count)
            {
                // usedList is rebuilt only here, from the points popped just below.
                usedList.Clear();
                dManipulationOrigin_x = 0.0;
                dManipulationOrigin_y = 0.0;
                for (int i = 0; i < deviceCount; i++)
                {
                    Point touchPoint = pointList.Pop();
                    usedList.Add(touchPoint);
                    dManipulationOrigin_x += touchPoint.X;
                    dManipulationOrigin_y += touchPoint.Y;
                }
                pointList.Clear();
                dManipulationOrigin_x /= deviceCount;
                dManipulationOrigin_y /= deviceCount;
            }
            else if (deviceCount <= usedList.Count)
            {
                int summed = 0;
                dManipulationOrigin_x = 0.0;
                dManipulationOrigin_y = 0.0;
                for (int i = usedList.Count - 1; i >= 0; i--)
                {
                    if (summed < deviceCount)
                    {
                        dManipulationOrigin_x += usedList[i].X;
                        dManipulationOrigin_y += usedList[i].Y;
                    }
                    else
                    {
                        break;
                    }
                    summed++;
                }
                dManipulationOrigin_x /= deviceCount;
                dManipulationOrigin_y /= deviceCount;
            }

            // The tracked height is multiplied by this delta's vertical scale and compared with
            // the unzoomed height. With ActualHeight 500, a tracked 1000 (2x) and a delta of 1.1
            // give 1100, so times is 2.2.
            double ratio_y = e.DeltaManipulation.Scale.Y;
            this.dActualHeight = this.dActualHeight * ratio_y;
            double times = this.dActualHeight / this.img.ActualHeight;

            scale.CenterX = dManipulationOrigin_x;
            scale.CenterY = dManipulationOrigin_y;

            // Clamping also resets the tracked height, so overshoot doesn't build up: 1900 times
            // 1.1 is 2090, the ratio 4.18 becomes 4 and the height 2000, so a reverse pinch starts
            // shrinking at once.
            if (times < 1)
            {
                times = 1;
                this.dActualHeight = this.img.ActualHeight;
            }
            else if (times > 4)
            {
                times = 4;
                this.dActualHeight = 4 * this.img.ActualHeight;
            }

            scale.ScaleX = times;
            scale.ScaleY = times;

            // Storing the pinch result in scaleMultiple lets the step buttons continue from it.
            this.scaleMultiple = times;

            /* --- 控制按钮状态 */
            this.controlBar.SetExpandAndReduceBtn(ref scaleMultiple);

            // Marking the delta handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        #endregion 手热式图片处理

        #region 拖动图片

        //鼠标
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.isMouseLeftButtonDown = true;	//指令 鼠标左键点下
            this.previousMousePoint = e.GetPosition(this.img);	//记录 记录点击位置
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isMouseLeftButtonDown)
            {	//鼠标左键点下
                this.img.Cursor = System.Windows.Input.Cursors.Hand;
                var point = e.GetPosition(this.img);
                POINT ptMouse = new POINT(0, 0);
                // The edge test uses the cursor's screen position. Within 100 of the left or right
                // edge only vertical movement is applied, within 100 of the top or bottom only
                // horizontal, and in a corner, where both hold, none. For example, at (50, 500) on
                // a 1920-wide screen only trans.Y changes.
                if (GetCursorPos(out ptMouse))
                { //获得鼠标位置
                    double x = ptMouse.X;
                    double y = ptMouse.Y;

                    double minW = 100.0;
                    double minH = 100.0;

                    if (x < minW || dDeviceWidth - x < minW)
                    {
                        if (y >= minH && dDeviceHeith - y >= minH)
                        {
                            trans.Y += (point.Y - this.previousMousePoint.Y);
                        }
                    }
                    else if (y < minH || dDeviceHeith - y < minH)
                    {
                        if (x >= minW && dDeviceWidth - x >= minW)
                        {
                            trans.X += (point.X - this.previousMousePoint.X);
                        }
                    }
                    else
                    {
                        trans.X += (point.X - this.previousMousePoint.X); //X 移动距离
                        trans.Y += (point.Y - this.previousMousePoint.Y); //Y 移动距离
                    }
                }
            }
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)//指令 鼠标左键释放
        {
            this.isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// Leaving the canvas also ends the drag, so a button released outside it can't leave
        /// dragging switched on.
        /// </summary>
        private void Canvas_MouseLeave(object sender, MouseEventArgs e)//指令 鼠标离开
        {
            this.isMouseLeftButtonDown = false;
        }

        //手指
        private void Canvas_TouchDown(object sender, TouchEventArgs e)
        {
            this.isTouchDown = true;	//指令 手指点下
            this.previousTouchPoint = e.GetTouchPoint(this.img).Position;	//记录 记录点击位置

            this.img.Cursor = System.Windows.Input.Cursors.Hand;
            // Each touch-down is queued for the pinch handler, which takes its centre from these
            // points.
            pointList.Push(this.previousTouchPoint);
        }

        private void Canvas_TouchMove(object sender, TouchEventArgs e)
        {
            // Drags only while the last manipulation event counted exactly one contact. Before any
            // has run, deviceCount is 0 and nothing moves.
            if (deviceCount == 1 && this.isTouchDown)
            {	//手指点下
                this.img.Cursor = System.Windows.Input.Cursors.Hand;
                var point = e.GetTouchPoint(this.img).Position;

                POINT ptMouse = new POINT(0, 0);
                // The edge test reads the system cursor position, not the touch position in point.
                if (GetCursorPos(out ptMouse))
                { //获得鼠标位置
                    double minW = 100.0;
                    double minH = 100.0;

                    // The edge bands are the same as in the mouse handler.
                    double x = ptMouse.X;
                    double y = ptMouse.Y;

                    if (x < minW || dDeviceWidth - x < minW)
                    {
                        if (y >= minH && dDeviceHeith - y >= minH)
                        {
                            trans.Y += (point.Y - this.previousTouchPoint.Y);
                        }
                    }
                    else if (y < minH || dDeviceHeith - y < minH)
                    {
                        if (x >= minW && dDeviceWidth - x >= minW)
                        {
                            trans.X += (point.X - this.previousTouchPoint.X);
                        }
                    }
                    else
                    {
                        trans.X += (point.X - this.previousTouchPoint.X); //X 移动距离
                        trans.Y += (point.Y - this.previousTouchPoint.Y); //Y 移动距离
                    }
                }
            }
        }

        private void Canvas_TouchUp(object sender, TouchEventArgs e)//指令 手指抬起
        {
            this.isTouchDown = false;
        }

        /// <summary>
        /// Either lifting or leaving ends the finger drag.
        /// </summary>
        private void Canvas_TouchLeave(object sender, TouchEventArgs e)//指令 手指离开
        {
            this.isTouchDown = false;
        }


        private void WindowInkcanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // A touch on the ink canvas sets this window's tool cursor only when no cursor is set
            // or TouchLeave hid it. Any other custom cursor is kept.
            if (this.windowInkcanvas.Cursor == null || this.windowInkcanvas.Cursor == System.Windows.Input.Cursors.None) this.windowInkcanvas.Cursor = Common.CursorInfo.GetNowCursor(Common.PenCanvasType.MAXDETAILCOURSE);
        }

        private void WindowInkcanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            // Hiding the cursor marks it for the next TouchDown to replace.
            this.windowInkcanvas.Cursor = System.Windows.Input.Cursors.None;
        }

        private void WindowInkcanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // After a mouse release the cursor is Arrow, which the next left-button
            // PreviewMouseDown swaps for the tool cursor.
            this.windowInkcanvas.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void WindowInkcanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button triggers the swap, and only from null or Arrow.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.windowInkcanvas.Cursor == null || this.windowInkcanvas.Cursor == System.Windows.Input.Cursors.Arrow) this.windowInkcanvas.Cursor = Common.CursorInfo.GetNowCursor(Common.PenCanvasType.MAXDETAILCOURSE);
            }
        }

        #endregion 拖动图片

        #endregion 界面事件
    }
}
