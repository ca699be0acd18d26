/*
 * Puts a panel inside a NameListBackground window's canvas and positions it over a toolbar button.
 * It then shows that window on top and closes it when its background is clicked or touched,
 * restoring the button's arrow image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FendaRio.Common;

namespace FendaRio.Controls.PaintBrush
{
    /// <summary>
    /// 画笔、橡皮面板的弹出层：面板居中显示在按钮上方，点空白处关闭，关闭时按钮的箭头换回向下的绿色
    /// </summary>
    public class ToolPopup
    {
        /// <summary>
        /// 关闭时要换回的箭头，为null时不换
        /// </summary>
        public Image imageDown = null;

        private NameListBackground parent;
        private bool bClosed = false;

        public ToolPopup(NameListBackground parent, FrameworkElement view, PositionInfo info)
        {
            this.parent = parent;
            parent.can.Children.Add(view);
            if (info != null)
            {
                imageDown = info.downImg;
                // 居中在按钮上方，离按钮10
                Canvas.SetLeft(view, info.point.X + info.colWid / 2 - view.Width / 2);
                Canvas.SetTop(view, info.point.Y - view.Height - 10);
            }
            parent.back.MouseLeftButtonDown += (sender, e) => { Close(); };
            parent.back.TouchDown += (sender, e) => { Close(); };
            parent.Topmost = true;
            parent.Show();
            parent.SetTimeTopmost();
        }

        public void Close()
        {
            // One tap can raise both the touch handler and the mouse handler, so this flag turns
            // every call after the first into a no-op.
            if (bClosed)
                return;
            bClosed = true;
            if (imageDown != null)
                imageDown.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头下绿.png", UriKind.RelativeOrAbsolute));
            parent.Close();
        }
    }
}
