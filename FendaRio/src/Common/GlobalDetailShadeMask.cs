/*
 * Caches annotation strokes in a static dictionary under a composite string made of the type's
 * numeric value, a key and an id joined with '|'. Strokes are cloned on write, so later edits on
 * the caller's canvas do not change the saved copy. Reads return the stored instance itself, or
 * null when nothing is stored.
 */
using System.Collections.Generic;
using System.Windows.Ink;

namespace FendaRio.Common
{
    /// <summary>
    /// 全局保存的批注笔迹：按类型、key（题目）和id（页面）保存
    /// </summary>
    public class GlobalDetailShadeMask
    {
        static Dictionary<string, StrokeCollection> map = new Dictionary<string, StrokeCollection>();

        private static string MapKey(DetailShadeMaskType type, string key, string id)
        {
            return (int)type + "|" + key + "|" + id;
        }

        public static StrokeCollection GetData(DetailShadeMaskType type, string key, string id)
        {
            StrokeCollection strokes;
            return map.TryGetValue(MapKey(type, key, id), out strokes) ? strokes : null;
        }

        public static void SetData(DetailShadeMaskType type, string key, string id, StrokeCollection strokes)
        {
            map[MapKey(type, key, id)] = strokes.Clone();
        }

        /// <summary>
        /// 清除一个页面的笔迹
        /// </summary>
        public static void Reset(DetailShadeMaskType type, string key, string id)
        {
            map.Remove(MapKey(type, key, id));
        }

        /// <summary>
        /// 清除一个题目的全部笔迹
        /// </summary>
        public static void ClearByKey(DetailShadeMaskType type, string key)
        {
            // Passing an empty id gives the prefix shared by every id under this key. For example,
            // type 1 with key "q7" gives "1|q7|". The trailing '|' stops "q70" entries from
            // matching.
            string prefix = MapKey(type, key, "");
            // The keys are copied first because removing entries while enumerating the dictionary
            // itself would throw.
            foreach (string k in new List<string>(map.Keys))
            {
                if (k.StartsWith(prefix))
                    map.Remove(k);
            }
        }
    }
}
