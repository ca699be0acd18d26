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
        public static void Hex2RGB(string hex, out byte b1, out byte b2, out byte b3, out byte b4)
        {
            // At least 8 hex digits are expected after the leading '#'; six-digit #RRGGBB makes
            // Substring throw. Example: #FF2D8CF0 gives 255, 45, 140, 240.
            string s = hex.TrimStart('#');
            b1 = Convert.ToByte(s.Substring(0, 2), 16);
            b2 = Convert.ToByte(s.Substring(2, 2), 16);
            b3 = Convert.ToByte(s.Substring(4, 2), 16);
            b4 = Convert.ToByte(s.Substring(6, 2), 16);
        }
    }
}
