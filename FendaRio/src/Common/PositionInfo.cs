/*
 * Plain data passed from toolbar handlers to popup panels so the panels can be placed beside the
 * pressed button.
 */
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.Common
{
    /// <summary>
    /// 弹出面板的位置：按下的点、所在列宽和按下的按钮图片
    /// </summary>
    public class PositionInfo
    {
        public Point point { get; set; }
        public double colWid { get; set; }
        public Image downImg { get; set; }
    }
}
