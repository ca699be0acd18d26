/*
 * Switches the MAXDETAILCOURSE ink canvas between selection, pen and eraser tools from the control
 * bar. For pen and eraser, a counter above 1 resets the counter to 1 and opens a settings panel
 * anchored at the button. Otherwise the tool is applied directly: the editing mode, drawing
 * attributes and a custom cursor are set, and that cursor is recorded in CursorInfo for the canvas
 * type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FendaRio.Controls;
using FendaRio.Controls.PaintBrush;
using FendaRio.views;
namespace FendaRio.Common
{
    /// <summary>
    /// 画笔，橡皮相关功能的类
    /// </summary>
    public class DrawGroup
    {
        /// <summary>
        /// 选择时钟调用
        /// </summary>
        /// <param name="windowInkcanvas"></param>
        public static void CallSelect(InkCanvas windowInkcanvas)
        {
            // Hiding the canvas stops it from taking input. The eraser choice is reset to area
            // erasing, so a later eraser panel starts from that mode.
            windowInkcanvas.Visibility = Visibility.Hidden;
            EraseInfoMana.SetSelErase(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE);
        }

        /// <summary>
        /// 画笔调用
        /// </summary>
        /// <param name="windowInkcanvas"></param>
        /// <param name="controlBar"></param>
        /// <param name="owner"></param>
        public static void CallPen(InkCanvas windowInkcanvas, ControlBar controlBar, Window owner)
        {
            // Resetting the counter to 1 means the next call, if nothing raises the counter again,
            // takes the direct branch that applies the pen.
            if (controlBar.SelPenTime > 1)
            {
                controlBar.SelPenTime = 1;
                windowInkcanvas.Visibility = Visibility.Visible;

                PositionInfo info = new PositionInfo();
                // The button's top-left corner, in owner-window coordinates, anchors the popup. 60
                // is passed as the column width.
                info.point = controlBar.btnPen.TranslatePoint(new Point(), owner);
                info.colWid = 60;
                info.downImg = controlBar.triPen;
                var view = new PenAttributeView(PenCanvasType.MAXDETAILCOURSE, windowInkcanvas, info);
                // Making the owner window the owner of the panel's window keeps the panel above it
                // and ties the panel to the owner's lifetime.
                view.parent.Owner = owner;
            }
            else
            {
                windowInkcanvas.Visibility = Visibility.Visible;
                try
                {
                    windowInkcanvas.EditingMode = InkCanvasEditingMode.Ink;
                    // 使用自定义光标   
                    windowInkcanvas.UseCustomCursor = true;
                    // Without a stored pen view model, the control bar's current colour and the
                    // canvas's existing stroke thickness are kept.
                    var pvm = PenInfoMana.GetPenViewModel(PenCanvasType.MAXDETAILCOURSE);
                    if (pvm != null)
                        controlBar.NowSelColor = pvm.PenColor;

                    if (pvm != null)
                    {
                        windowInkcanvas.DefaultDrawingAttributes.Height = pvm.PenThick;
                        windowInkcanvas.DefaultDrawingAttributes.Width = pvm.PenThick;
                    }

                    byte alp = 0;
                    byte red = 0;
                    byte green = 0;
                    byte blue = 0;
                    // The control bar's hex colour string is split into ARGB bytes, which then
                    // build the WPF Color used for new strokes.
                    ToolImage.Hex2RGB(controlBar.NowSelColor, out alp, out red, out green, out blue);
                    // 画笔颜色
                    windowInkcanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Color.FromArgb(alp, red, green, blue);
                    // 调用カーソルを読込
                    System.Windows.Input.Cursor cus = new System.Windows.Input.Cursor(PenBrushTool.GetCursorDirectory(controlBar.NowSelColor));

                    CursorInfo.SetCursor(PenCanvasType.MAXDETAILCOURSE, cus);
                }
                catch (Exception e)
                {
                    // Failures are only logged. Whatever was set before the failing step stays in
                    // effect, and the old cursor entry is kept.
                    logHelper.Info(typeof(PenBrushTool), "设置画笔属性失败", e);
                }
            }
        }
        /// <summary>
        /// 橡皮调用
        /// </summary>
        /// <param name="windowInkcanvas"></param>
        public static void CallErase(InkCanvas windowInkcanvas, ControlBar controlBar, Window owner, IWindowWithBar wm_parent)
        {
            // This mirrors the pen branch: a counter above 1 opens the eraser panel and resets the
            // counter to 1.
            if (controlBar.SelEraseTime > 1)
            {
                controlBar.SelEraseTime = 1;
                windowInkcanvas.Visibility = Visibility.Visible;

                PositionInfo info = new PositionInfo();
                info.point = controlBar.btnEraser.TranslatePoint(new Point(), owner);
                info.colWid = 60;
                info.downImg = controlBar.triEraser;
				// The panel receives wm_parent so its clear-all action can pass that window along
				// when it asks the control bar to select the pen.
				var view = new EraseView(PenCanvasType.MAXDETAILCOURSE, windowInkcanvas, info, wm_parent);
				view.parent.Owner = owner;
            }
            else
            {
                windowInkcanvas.Visibility = Visibility.Visible;
                // The direct branch always uses point erasing and the area-eraser cursor, whatever
                // eraser type was chosen before in the panel.
                windowInkcanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                windowInkcanvas.UseCustomCursor = true;

                // 调用カーソルを読込
                System.Windows.Input.Cursor cus = new System.Windows.Input.Cursor(PenBrushTool.GetEraseDirectory(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE));
                
                CursorInfo.SetCursor(PenCanvasType.MAXDETAILCOURSE, cus);
            }
        }
    }
}
