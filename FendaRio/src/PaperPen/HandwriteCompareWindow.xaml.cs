/*
 * Shows two to four handwriting items side by side in a full-screen window with an ink layer on
 * top, and lets the user zoom with multi-touch and pan with the mouse or one finger. Loading
 * scales the grid rows, columns and gaps from a 1920x1024 layout to the screen and gives each item
 * its cell size. Zoom is held in sfr and pan in tlt. Manipulation events build a pivot from
 * recorded touch-down points and clamp the scale between 1 and 4, while ScaleChangeNotify applies
 * values from the control bar's progress. Mouse and touch panning share one edge rule that blocks
 * movement along an axis when the cursor is near a screen edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Runtime.InteropServices;
using DrawingPoint = System.Windows.Point;
using PictureSize = System.Windows.Size;
using FendaRio.views;
using FendaRio.Controls;
using FendaRio.Common;
using FendaRio.ViewModel;
namespace FendaRio.PaperPen
{
    /// <summary>
    /// Interaction logic for HandwriteCompareWindow.xaml
    /// </summary>
    public partial class HandwriteCompareWindow : Window, IWindowWithBar
    {
        /// <summary>
        /// 设置鼠标位置API声明
        /// </summary>  
        [DllImport("User32", EntryPoint = "SetCursorPos")]
        public extern static void SetCursorPos(int x, int y);
        /// <summary>  
        /// 声明获取当前鼠标位置的API  
        /// </summary>  
        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        /// <summary>
        /// Items to lay out, kept from the constructor until Window_Loaded passes them to
        /// CreateHandwrite.
        /// </summary>
        private List<CompareInfo> _InfoList = null;

        /// <summary>
        /// Bound as the progress control's DataContext; ProValue is the zoom in percent, so 100
        /// matches a scale of 1.
        /// </summary>
        public ProgressValueViewModel v = new ProgressValueViewModel();
        /// <summary>
        /// Static, so every instance shares it: touch-down points waiting to be averaged into the
        /// zoom pivot.
        /// </summary>
        public static Stack<Point> pointList = new Stack<Point>();
        /// <summary>
        /// Static as well; holds the points last popped from pointList, which are reused for the
        /// pivot while no new touch-downs arrive.
        /// </summary>
        public static List<Point> usedList = new List<Point>();
        /// <summary>
        /// Scale pivot in the coordinates the manipulation events report; it is reset to 0 when a
        /// manipulation completes.
        /// </summary>
        double dManipulationOrigin_x = 0;
        double dManipulationOrigin_y = 0;
        /// <summary>
        /// Manipulator count from the latest manipulation event; TouchMove pans only while it is
        /// below 2, so a pinch does not also drag.
        /// </summary>
        int deviceCount = 0;
        /// <summary>
        /// Tracked zoomed height. It starts at 0, so on the first delta the ratio 0 / ActualHeight
        /// falls below 1 and the height is reset to ActualHeight.
        /// </summary>
        double dActualHeight = 0;
        bool isMouseLeftButtonDown = false;   // 记录鼠标左键是否按下
        Point previousMousePoint = new Point(0, 0);  // 记录鼠标最后一次的坐标
        bool isTouchDown = false;   // 记录是否触摸按下
        Point previousTouchPoint = new Point(0, 0);  // 记录触摸按下时的坐标
        /// <summary>
        /// Reference layout size that Window_Loaded and CreateHandwrite scale the XAML sizes from.
        /// </summary>
        double dStandardWidth = 1920;
        double dStandardHeight = 1024;
        /// <summary>
        /// Set at the end of Window_Loaded so the scaling runs once; the scaling multiplies the
        /// current sizes, so a second pass would shrink or grow them again.
        /// </summary>
        bool bLoad = false;
        /// <summary>
        /// Primary screen height less 56, and the screen width. Both stay 0 until Window_Loaded,
        /// and with a width of 0 the mouse edge test never allows panning.
        /// </summary>
        double dDeviceHeith = 0;
        double dDeviceWidth = 0;
        /// <summary>
        /// Matches the Win32 POINT layout of two 32-bit ints, which GetCursorPos fills with screen
        /// pixels.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
        /// <summary>
        /// Sizes the window to the primary screen and wires the control bar. Layout waits for
        /// Window_Loaded, when controls such as controlBar have actual sizes.
        /// </summary>
        public HandwriteCompareWindow(List<CompareInfo> InfoList)
        {
            InitializeComponent();
            WindowManager.RegisterWindow(WindowManager.PageType.kMaxWriteCompareWindow, this);
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            controlBar.SetParent(this);
            controlBar.Styletype = 15621u;
            controlBar.Sort("0123465");
            controlBar.evClickSelect += CallSelect;
            controlBar.evClickPen += CallPen;
            controlBar.evClickEraser += CallErase;
            _InfoList = InfoList;
            v.ProValue = 100;
            // Gives the progress control ScaleChangeNotify as its change callback.
            controlBar.progress.changeNotify = ScaleChangeNotify;
        }

        public void CallSelect()
        {
            Common.DrawGroup.CallSelect(windowInkcanvas);
        }

        public void CallPen()
        {
            Common.DrawGroup.CallPen(windowInkcanvas, controlBar, this);
        }

        public void CallErase()
        {
            Common.DrawGroup.CallErase(windowInkcanvas, controlBar, this, this);
        }

        /// <summary>
        /// Applies a percent value as a uniform scale about the current pivot; for example, 250
        /// gives ScaleX and ScaleY of 2.5.
        /// </summary>
        private void ScaleChangeNotify(double value)
        {
            double multiple = value / 100;
            sfr.CenterX = dManipulationOrigin_x;
            sfr.CenterY = dManipulationOrigin_y;
            sfr.ScaleX = multiple;
            sfr.ScaleY = multiple;
        }

        private void UserControl_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // With the pivot cleared, later zoom from the bar scales about the origin of the
            // scaled element.
            dManipulationOrigin_x = 0;
            dManipulationOrigin_y = 0;
        }

        private void UserControl_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // With single-touch manipulation off, one finger does not drive a manipulation, which
            // leaves one-finger drags to the touch handlers.
            e.IsSingleTouchEnabled = false;
            deviceCount = e.Manipulators.Count();
            // The zoom bar is shown only for two or more touches.
            if (deviceCount < 2) return;
            if (null != controlBar)
            {
                controlBar.ShowExpandProgress();
            }
        }

        private void UserControl_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            deviceCount = e.Manipulators.Count();
            if (deviceCount < 2) return;
            // Default pivot, kept when no recorded points fit; the branches below replace it with
            // an average of touch-down points.
            dManipulationOrigin_x = e.ManipulationOrigin.X;
            dManipulationOrigin_y = e.ManipulationOrigin.Y;
            // Each touch-down pushed its point on pointList. When enough points are waiting, the
            // most recent deviceCount of them are popped and averaged; the older ones, from touches
            // already ended, are dropped. For example, touches at (100,200) and (300,400) give a
            // pivot of (200,300).
            if (deviceCount <= pointList.Count)
            {
                usedList.Clear();
                for (int i = 0; i < deviceCount; i++)
                {
                    usedList.Add(pointList.Pop());
                }
                pointList.Clear();
                double totalX = 0;
                double totalY = 0;
                for (int i = 0; i < deviceCount; i++)
                {
                    totalX += usedList[i].X;
                    totalY += usedList[i].Y;
                }
                dManipulationOrigin_x = totalX / deviceCount;
                dManipulationOrigin_y = totalY / deviceCount;
            }
            else
            {
                // With no new touch-downs, up to deviceCount entries are taken from the end of
                // usedList and averaged, if it holds enough; otherwise ManipulationOrigin stays as
                // the pivot.
                if (deviceCount <= usedList.Count)
                {
                    int iHasFind = 0;
                    double totalX = 0;
                    double totalY = 0;
                    for (int i = usedList.Count - 1; i >= 0; i--)
                    {
                        if (iHasFind < deviceCount)
                        {
                            totalX += usedList[i].X;
                            totalY += usedList[i].Y;
                        }
                        else
                        {
                            break;
                        }
                        iHasFind++;
                    }
                    dManipulationOrigin_x = totalX / deviceCount;
                    dManipulationOrigin_y = totalY / deviceCount;
                }
            }      
            // Scale.Y is this event's relative change, so the tracked height builds up over the
            // pinch. For example, ActualHeight 1000, tracked 1000 and a delta of 1.2 give 1200, a
            // ratio of 1.2 and a ProValue of 120.
            double dHandlderHeightScale = e.DeltaManipulation.Scale.Y;
            dActualHeight = dActualHeight * dHandlderHeightScale;
            double dWillShowScale = dActualHeight / this.ActualHeight;
            // Below 1 the scale is pinned to 1 and written to sfr directly, and the tracked height
            // is reset so that zooming out cannot accumulate further.
            if (dWillShowScale < 1.0)
            {
                dWillShowScale = 1.0;
                dActualHeight = this.ActualHeight;
                sfr.CenterX = dManipulationOrigin_x;
                sfr.CenterY = dManipulationOrigin_y;
                sfr.ScaleX = dWillShowScale;
                sfr.ScaleY = dWillShowScale;
            }
            else if (dWillShowScale > 4.0)
            {
                // Above 4 the scale is pinned to 4; for example, a tracked 4500 over 1000 becomes
                // 4.0 and the tracked height becomes 4000.
                dWillShowScale = 4.0;
                dActualHeight = 4 * this.ActualHeight;
                sfr.CenterX = dManipulationOrigin_x;
                sfr.CenterY = dManipulationOrigin_y;
                sfr.ScaleX = dWillShowScale;
                sfr.ScaleY = dWillShowScale;
            }
            else if(this.ActualHeight != 0 && dActualHeight != 0)
            {
                // In range, only the bar's value is set and sfr is not written in this branch.
                // Convert.ToInt32 rounds, so a ratio of 1.234 gives 123.
                v.ProValue = Convert.ToInt32(((dActualHeight / this.ActualHeight) * 100));
            }
        }
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = true;
            // Grab point in bigcanvas coordinates; MouseMove measures drift from it.
            previousMousePoint = e.GetPosition(bigcanvas);
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseLeftButtonDown == true)
            {
                bigcanvas.Cursor = Cursors.Hand;
                // previousMousePoint is not refreshed here: the position is taken in bigcanvas,
                // which moves with tlt, so the delta is the drift from the grabbed spot.
                Point currentMousePoint = e.GetPosition(bigcanvas);
                POINT lpPoint = new POINT(0, 0);
                // The edge test uses the screen cursor position, not the canvas point, and a
                // failed call leaves the view unmoved.
                if (GetCursorPos(out lpPoint))
                {
                    double X = lpPoint.X;
                    double Y = lpPoint.Y;

                    // Fixed 100-pixel margins. Near the left or right edge only vertical panning
                    // is allowed, near the top or bottom only horizontal, and in a corner neither.
                    // For example, on a 1920-wide screen, X = 50 with Y mid-screen moves only
                    // tlt.Y.
                    double dDistance = 100;
                    double dDistanceSmall = 100;
                    if (X < dDistance || (dDeviceWidth - X) < dDistance)
                    {
                        if (Y >= dDistanceSmall && (dDeviceHeith - Y) >= dDistanceSmall)
                        {
                            tlt.Y = tlt.Y + (currentMousePoint.Y - previousMousePoint.Y);
                        }
                    }
                    else if (Y < dDistanceSmall || (dDeviceHeith - Y) < dDistanceSmall)
                    {
                        if (X >= dDistance && (dDeviceWidth - X) >= dDistance)
                        {
                            tlt.X = tlt.X + (currentMousePoint.X - previousMousePoint.X);
                        }
                    }
                    else
                    {
                        tlt.X = tlt.X + (currentMousePoint.X - previousMousePoint.X);
                        tlt.Y = tlt.Y + (currentMousePoint.Y - previousMousePoint.Y);
                    }
                }
            }
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = false;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the canvas ends the drag, so a button released outside it cannot keep the
            // pan active.
            isMouseLeftButtonDown = false;
        }

        private void Canvas_TouchDown(object sender, TouchEventArgs e)
        {
            isTouchDown = true;
            previousTouchPoint = e.GetTouchPoint(bigcanvas).Position;
            bigcanvas.Cursor = Cursors.None;
            // Each touch-down is recorded for the pivot average in UserControl_ManipulationDelta,
            // which empties the stack once enough points have collected.
            pointList.Push(previousTouchPoint);
        }

        private void Canvas_TouchMove(object sender, TouchEventArgs e)
        {
            // deviceCount is updated only by the manipulation handlers, so it holds the count from
            // the latest manipulation.
            if ((isTouchDown == true) && (deviceCount < 2))
            {
                bigcanvas.Cursor = Cursors.Hand;
                // As with the mouse, the touch point is taken in the moving bigcanvas, so
                // previousTouchPoint stays the grabbed spot.
                Point currentTouchPoint = e.GetTouchPoint(bigcanvas).Position;
                POINT lpPoint = new POINT(0, 0);
                if (GetCursorPos(out lpPoint))
                {
                    // The 100-pixel margin is rescaled from a 1920x1080 reference. For example, on
                    // a 1280-wide screen the margin becomes about 66.7.
                    double dDistance = 100 * dDeviceWidth / 1920;
                    // Unlike the mouse's fixed 100, this margin scales with height; a 1080-high
                    // screen gives dDeviceHeith 1024, so the margin is about 94.8 pixels.
                    double dDistanceSmall = 100 * dDeviceHeith / 1080;
                    double X = lpPoint.X;
                    double Y = lpPoint.Y;
                    if (X < dDistance || (dDeviceWidth - X) < dDistance)
                    {
                        if (Y >= dDistanceSmall && (dDeviceHeith - Y) >= dDistanceSmall)
                        {
                            tlt.Y = tlt.Y + (currentTouchPoint.Y - previousTouchPoint.Y);
                        }
                    }
                    else if (Y < dDistanceSmall || (dDeviceHeith - Y) < dDistanceSmall)
                    {
                        if (X >= dDistance && (dDeviceWidth - X) >= dDistance)
                        {
                            tlt.X = tlt.X + (currentTouchPoint.X - previousTouchPoint.X);
                        }
                    }
                    else
                    {
                        tlt.X = tlt.X + (currentTouchPoint.X - previousTouchPoint.X);
                        tlt.Y = tlt.Y + (currentTouchPoint.Y - previousTouchPoint.Y);
                    }
                }
            }
        }

        private void Canvas_TouchUp(object sender, TouchEventArgs e)
        {
            isTouchDown = false;
            // The cursor is hidden again once the finger lifts.
            bigcanvas.Cursor = Cursors.None;
        }

        private void Canvas_TouchLeave(object sender, TouchEventArgs e)
        {
            isTouchDown = false;
            bigcanvas.Cursor = Cursors.None;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bLoad)
                return;
            // 56 pixels of screen height are kept out of the layout area, and every later size
            // uses this reduced height.
            dDeviceHeith = SystemParameters.PrimaryScreenHeight - 56;
            dDeviceWidth = SystemParameters.PrimaryScreenWidth;
            canvas.Width = dDeviceWidth;
            canvas.Height = dDeviceHeith;
            // Each row scales by device height over 1024; a 1080-high screen gives 1024 / 1024, so
            // the rows keep their XAML heights.
            row1.Height = new GridLength(row1.Height.Value * dDeviceHeith / dStandardHeight);
            row2.Height = new GridLength(row2.Height.Value * dDeviceHeith / dStandardHeight);
            row11.Height = new GridLength(row11.Height.Value * dDeviceHeith / dStandardHeight);
            row22.Height = new GridLength(row22.Height.Value * dDeviceHeith / dStandardHeight);
            CreateHandwrite(_InfoList);  
            //控制栏处理
            Canvas.SetLeft(controlBar, dDeviceWidth / 2 - controlBar.ActualWidth / 2);
            controlBar.progress.Visibility = Visibility.Visible;
            controlBar.progress.DataContext = v;
            if (v != null)
                v.ProValue = 100;
            // The progress is made visible and bound but fully transparent, so it is laid out and
            // holds its value without being seen.
            controlBar.progress.Opacity = 0;
            // 44x44 elliptical eraser for the ink layer.
            windowInkcanvas.EraserShape = new EllipseStylusShape(44, 44);
            bLoad = true;
        }

        private void CreateHandwrite(List<CompareInfo> InfoList)
        {
            //根据题目数量，创建不同的题目展开界面
            int iCount = InfoList.Count;
            // Only counts of 2, 3 or 4 build a layout; any other count leaves every grid as the
            // XAML defines it.
            if (iCount == 2)
            {
                twogrid.Height = twogrid.Height * dDeviceHeith / dStandardHeight;
                twocol.Width = new GridLength(twocol.Width.Value * dDeviceWidth / dStandardWidth);
                twosplit.Width = new GridLength(twosplit.Width.Value * dDeviceWidth / dStandardWidth);
                tworow.Height = new GridLength(tworow.Height.Value * dDeviceHeith / dStandardHeight);
                // Grid width is two columns plus one gap, and centerGrid's column takes that
                // width.
                twogrid.Width = twocol.Width.Value * 2 + twosplit.Width.Value;
                centerGrid.Width = new GridLength(twogrid.Width);
                twogrid.Visibility = Visibility;
                // Each cell gets the scaled row height, the column width and its item, in list
                // order.
                two1.SetParam(tworow.Height.Value, twocol.Width.Value, InfoList[0]);
                two2.SetParam(tworow.Height.Value, twocol.Width.Value, InfoList[1]);
            }
            else if (iCount == 3)
            {
                threegrid.Height = threegrid.Height * dDeviceHeith / dStandardHeight;
                threecol.Width = new GridLength(threecol.Width.Value * dDeviceWidth / dStandardWidth);
                threesplit.Width = new GridLength(threesplit.Width.Value * dDeviceWidth / dStandardWidth);
                threerow.Height = new GridLength(threerow.Height.Value * dDeviceHeith / dStandardHeight);
                // Three columns plus two gaps. For example, on a 1280-wide screen a 600 column and
                // a 20 gap become 400 and about 13.3, giving about 1226.7.
                threegrid.Width = threecol.Width.Value * 3 + threesplit.Width.Value * 2;
                centerGrid.Width = new GridLength(threegrid.Width);
                threegrid.Visibility = Visibility;
                three1.SetParam(threerow.Height.Value, threecol.Width.Value, InfoList[0]);
                three2.SetParam(threerow.Height.Value, threecol.Width.Value, InfoList[1]);
                three3.SetParam(threerow.Height.Value, threecol.Width.Value, InfoList[2]);
            }
            else if (iCount == 4)
            {
                fourgrid.Height = fourgrid.Height * dDeviceHeith / dStandardHeight;
                fourcol.Width = new GridLength(fourcol.Width.Value * dDeviceWidth / dStandardWidth);
                foursplit.Width = new GridLength(foursplit.Width.Value * dDeviceWidth / dStandardWidth);
                fourrow.Height = new GridLength(fourrow.Height.Value * dDeviceHeith / dStandardHeight);
                // Four columns plus three gaps, matching the pattern of the other layouts.
                fourgrid.Width = fourcol.Width.Value * 4 + foursplit.Width.Value * 3;
                centerGrid.Width = new GridLength(fourgrid.Width);
                fourgrid.Visibility = Visibility;
                four1.SetParam(fourrow.Height.Value, fourcol.Width.Value, InfoList[0]);
                four2.SetParam(fourrow.Height.Value, fourcol.Width.Value, InfoList[1]);
                four3.SetParam(fourrow.Height.Value, fourcol.Width.Value, InfoList[2]);
                four4.SetParam(fourrow.Height.Value, fourcol.Width.Value, InfoList[3]);
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }
        public void CallClose()
        {
        }

        public void CallRotate()
        {
        }

        public void CallReturn()
        {
            // Drops the window from WindowManager under the same page type the constructor
            // registered before closing it.
            WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxWriteCompareWindow);
            Close();
        }

        public Tuple<bool, int, int> CallPrePage()
        {
            // Previous and next both return GetLeftRightBtnStatus(false) without moving anything
            // in this window.
            return Common.Tool.GetLeftRightBtnStatus(false);
        }

        public Tuple<bool, int, int> CallNextPage()
        {
            return Common.Tool.GetLeftRightBtnStatus(false);
        }
        public void CallMaxWindow()
        {
        }
        public void CallPublish()
        {
        }
        public void CallExpandWindow()
        {
            // Shows the zoom bar, as a two-finger manipulation does.
            controlBar.ShowExpandProgress();
        }
        private void WindowInkcanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // A touch on the ink layer sets the pen cursor only when none is shown, leaving any
            // cursor already set by the current mode alone.
            if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == Cursors.None)
                windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
        }

        private void WindowInkcanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            windowInkcanvas.Cursor = Cursors.None;
        }
        private void WindowInkcanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // MouseUp leaves the arrow, which the next left press in PreviewMouseDown swaps back
            // for the pen cursor.
            windowInkcanvas.Cursor = Cursors.Arrow;
        }

        private void WindowInkcanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Preview runs before the ink canvas handles the press, so the pen cursor is set
                // when the layer shows the arrow or no cursor.
                if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == Cursors.Arrow)
                    windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
            }
        }
    }
}
