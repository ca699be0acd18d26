/*
 * Keeps static, process-wide maps from each drawing canvas type to its current cursor and to its
 * selected eraser type. Each setter overwrites the earlier entry for that canvas type. A canvas
 * with no stored cursor reads back as the standard arrow cursor, so callers never get null.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace FendaRio.Common
{
    /// <summary>
    /// 各画板当前使用的光标
    /// </summary>
    public class CursorInfo
    {
        static Dictionary<PenCanvasType, Cursor> map = new Dictionary<PenCanvasType, Cursor>();

        public static void SetCursor(PenCanvasType type, Cursor cursor)
        {
            map[type] = cursor;
        }

        public static Cursor GetNowCursor(PenCanvasType type)
        {
            return map.ContainsKey(type) ? map[type] : Cursors.Arrow;
        }
    }

    /// <summary>
    /// 各画板当前选中的橡皮类型
    /// </summary>
    public class EraseInfoMana
    {
        static Dictionary<PenCanvasType, EraseType> map = new Dictionary<PenCanvasType, EraseType>();

        public static void SetSelErase(PenCanvasType type, EraseType erase)
        {
            map[type] = erase;
        }
    }
}
