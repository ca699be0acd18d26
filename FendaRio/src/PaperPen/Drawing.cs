/*
 * Renders pen-device points as black polylines on a WPF canvas. The constructor builds an inner
 * canvas sized in device units and wraps it in a Viewbox bound to the target canvas's actual size,
 * so the ink scales uniformly with that canvas. recvData grows the current polyline while the pen
 * is down and drops it on any other status. Convert maps each device coordinate into the inner
 * canvas by subtracting the offsets and then applying the rotation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 把手写板的笔点画到画布上。
    /// 笔点是手写板坐标：先减去偏移，再按 angle 旋转，笔迹放在 myControl 里（单位仍是手写板坐标），
    /// myControl 放在一个随画布大小等比缩放的 Viewbox 中，所以画布改变大小时笔迹跟着缩放。
    /// 0x11 为落笔书写，连续的 0x11 点连成一笔；0x10、0x00 抬笔，结束这一笔。
    /// </summary>
    public class Drawing
    {
        /// <summary>
        /// 装笔迹的面板，每一笔是一条 Polyline。清空 Children 即清空笔迹。
        /// </summary>
        public Canvas myControl = null;

        private Viewbox box = null;
        private Angle angle = Angle._0;
        private int nDeviceW = 0;
        private int nDeviceH = 0;
        private int nOffsetX = 0;
        private int nOffsetY = 0;
        /// <summary>
        /// Stroke currently being extended; null between strokes.
        /// </summary>
        private Polyline line = null;
        /// <summary>
        /// Line width in device units, so it scales with the Viewbox just like the ink.
        /// </summary>
        private double dThickness = 1;

        /// <param name="canvas">画布，笔迹铺满它</param>
        /// <param name="angle">笔迹的旋转（四分之一圈数）</param>
        /// <param name="deviceW">手写板横向坐标范围</param>
        /// <param name="deviceH">手写板纵向坐标范围</param>
        /// <param name="offsetX">手写板书写区左边的起始坐标（手写板坐标）</param>
        /// <param name="offsetY">手写板书写区上边的起始坐标（手写板坐标）</param>
        public Drawing(Canvas canvas, Angle angle, int deviceW, int deviceH, int offsetX, int offsetY)
        {
            this.angle = angle;
            this.nDeviceW = deviceW;
            this.nDeviceH = deviceH;
            this.nOffsetX = offsetX;
            this.nOffsetY = offsetY;

            myControl = new Canvas();
            // 转 90、270 度时宽高互换
            bool bQuarter = (angle == Angle._90 || angle == Angle._270);
            // Example: a device 1000 by 800 turned 270 gives an inner canvas 800 wide and 1000
            // tall.
            myControl.Width = bQuarter ? deviceH : deviceW;
            myControl.Height = bQuarter ? deviceW : deviceH;
            // 笔的粗细按手写板坐标算，随缩放一起变化
            dThickness = System.Math.Max(myControl.Width, myControl.Height) / 300;

            box = new Viewbox();
            // Uniform keeps the aspect ratio, so the ink is not stretched when the canvas shape
            // differs; any spare space is left empty.
            box.Stretch = Stretch.Uniform;
            box.Child = myControl;
            // Binding to ActualWidth and ActualHeight makes the Viewbox follow the canvas whenever
            // it is resized.
            box.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth") { Source = canvas });
            box.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight") { Source = canvas });
            canvas.Children.Add(box);
        }

        /// <summary>
        /// 收到一个笔点。
        /// </summary>
        public void recvData(int bIndex, int bPenStatus, int bx, int by, int bPress)
        {
            if (bPenStatus != 0x11)
            {
                // 抬笔，下一个落笔点开始新的一笔
                line = null;
                return;
            }
            // myControl 被清空后旧的一笔已不在画布上，也从新的一笔开始
            if (line == null || line.Parent != myControl)
            {
                line = new Polyline();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = dThickness;
                line.StrokeLineJoin = PenLineJoin.Round;
                line.StrokeStartLineCap = PenLineCap.Round;
                line.StrokeEndLineCap = PenLineCap.Round;
                myControl.Children.Add(line);
            }
            line.Points.Add(Convert(bx, by));
        }

        /// <summary>
        /// 手写板坐标转成 myControl 里的坐标
        /// </summary>
        private Point Convert(int bx, int by)
        {
            // Offsets are removed before rotating, so the rotation works on coordinates relative
            // to the writing area.
            double x = bx - nOffsetX;
            double y = by - nOffsetY;
            switch (angle)
            {
                case Angle._90:
                    // The distance of y from the far edge becomes x, and x becomes y.
                    return new Point(nDeviceH - y, x);
                case Angle._180:
                    return new Point(nDeviceW - x, nDeviceH - y);
                case Angle._270:
                    // Example at 270 with a device 1000 by 800 and zero offsets: the point (100,
                    // 50) becomes (50, 900), which lies inside the 800 by 1000 canvas.
                    return new Point(y, nDeviceW - x);
                default:
                    return new Point(x, y);
            }
        }
    }
}
