/*
 * Parses an eight-digit hex colour string into its four byte channels.
 */
using System;

namespace FendaRio.Controls.PaintBrush
{
    /// <summary>
    /// 画笔颜色等图像相关的帮助类
    /// </summary>
    public class ToolImage
    {
        /// <summary>
        /// "#AARRGGBB" 拆成四个字节，按字符串中的顺序输出（A、R、G、B），
        /// DrawGroup 依次传给 Color.FromArgb。
        /// </summary>
        public static void Hex2RGB(string hex, out byte alpha, out byte red, out byte green, out byte blue)
        {
            // All leading '#' are trimmed, then fixed two-digit slices are read: "#FFFF5656" gives
            // 255, 255, 86, 86. Fewer than eight digits throws ArgumentOutOfRangeException, and
            // non-hex digits throw FormatException.
            string s = hex.TrimStart('#');
            alpha = Convert.ToByte(s.Substring(0, 2), 16);
            red = Convert.ToByte(s.Substring(2, 2), 16);
            green = Convert.ToByte(s.Substring(4, 2), 16);
            blue = Convert.ToByte(s.Substring(6, 2), 16);
        }
    }
}
