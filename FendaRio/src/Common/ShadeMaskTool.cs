/*
 * Keeps handwriting strokes per image in the shared GlobalDetailShadeMask store and swaps them in
 * and out of an InkCanvas. SaveHandWrite stores the strokes of the image being left, then loads
 * those of the image being shown. The ref parameters are used in place and never reassigned.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows.Ink;

namespace FendaRio.Common
{
    public class ShadeMaskTool
    {
        /// <summary>
        /// 设置蒙版操作的key值（字符串）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="id"></param>
        /// <param name="maskkey"></param>
        public static void SetMaskKey(string key, string id, ref StringBuilder maskkey)
        {
            // Example: key "A" and id "7" leave the builder holding "A_7". Any earlier content is
            // discarded first.
            maskkey.Clear();
            maskkey.Append(key);
            maskkey.Append("_");
            maskkey.Append(id);
        }

        /// <summary>
        /// 静态保存的键值保存的轨迹集合，加载到指定的画布
        /// </summary>
        /// <param name="type"></param>
        /// <param name="key"></param>
        /// <param name="id"></param>
        /// <param name="inkcanvas"></param>
        public static void MaskAddStrokes(DetailShadeMaskType type, string key, string id, ref InkCanvas inkcanvas)
        {
            // The canvas is cleared even when nothing is stored, so an image without saved strokes
            // shows a blank canvas.
            inkcanvas.Strokes.Clear();
            StrokeCollection stroke = GlobalDetailShadeMask.GetData(type, key, id);
            if (stroke != null)
            {
                inkcanvas.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// 保留上一张和当前的数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="lastUrl"></param>
        /// <param name="curUrl"></param>
        /// <param name="inkcanvas"></param>
        public static void SaveHandWrite(string key, string lastUrl, string curUrl, ref InkCanvas inkcanvas)
        {
            // 保存前一个数据
            if (!string.IsNullOrEmpty(lastUrl))
                GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, key, lastUrl, inkcanvas.Strokes);

            // 展示当前图片对应的恢复状态
            MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, key, curUrl, ref inkcanvas);
        }
    }
}
