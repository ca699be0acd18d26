using System.Collections.Generic;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 识别云返回的识别结果，按AnsID、学生uid保存
    /// </summary>
    public class RegResultTool
    {
        private static Dictionary<string, Dictionary<string, string>> results = new Dictionary<string, Dictionary<string, string>>();

        public static void Add(string ansId, string uid, string result)
        {
            lock (results)
            {
                if (!results.ContainsKey(ansId))
                    results.Add(ansId, new Dictionary<string, string>());
                results[ansId][uid] = result;
            }
        }

        public static void Clear(string ansId)
        {
            lock (results)
            {
                results.Remove(ansId);
            }
        }
    }
}
