/*
 * Holds, per canvas type, the pen colour and thickness last chosen in the attribute panel, plus
 * the fixed colour and thickness lists that panel offers.
 */
using System.Collections.Generic;
using FendaRio.Common;

namespace FendaRio.Controls.PaintBrush
{
    /// <summary>
    /// 画笔属性：颜色（#AARRGGBB）和粗细
    /// </summary>
    public class PenViewModel
    {
        public string PenColor { get; set; }
        public double PenThick { get; set; }
    }

    /// <summary>
    /// 各画板当前的画笔属性；画笔属性面板里选过之前没有（GetPenViewModel 返回 null）
    /// </summary>
    public class PenInfoMana
    {
        /// <summary>
        /// 画笔属性面板提供的颜色，每种颜色在 Res\Cursor 下有同名光标（PenBrushTool.GetCursorDirectory）
        /// </summary>
        public static readonly string[] PenColors = { "#FFFF5656", "#FFFFB400", "#FF00C18A", "#FF2D8CF0", "#FF000000", "#FFFFFFFF" };

        /// <summary>
        /// 画笔属性面板提供的粗细
        /// </summary>
        public static readonly double[] PenThicks = { 2, 4, 8 };

        /// <summary>
        /// Static, so the settings live for the whole process and are shared by every panel opened
        /// for the same type. SetPenViewModel replaces any earlier entry for that type.
        /// </summary>
        static Dictionary<PenCanvasType, PenViewModel> map = new Dictionary<PenCanvasType, PenViewModel>();

        public static PenViewModel GetPenViewModel(PenCanvasType type)
        {
            return map.ContainsKey(type) ? map[type] : null;
        }

        public static void SetPenViewModel(PenCanvasType type, PenViewModel vm)
        {
            map[type] = vm;
        }
    }
}
