using System.Collections.Concurrent;
using FendaRio.Common;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 每道题（AnsID）一个消息队列：手写板的笔点和待识别的笔迹排在这里，由StuAnswerControl的定时器取出
    /// </summary>
    public static class PackPointTool
    {
        private static ConcurrentDictionary<string, ConcurrentQueue<CmdMessagePack>> packlist = new ConcurrentDictionary<string, ConcurrentQueue<CmdMessagePack>>();

        /// <summary>
        /// 该题的队列，还没有消息时为null
        /// </summary>
        public static ConcurrentQueue<CmdMessagePack> GetPacklistQueue(string ansId)
        {
            ConcurrentQueue<CmdMessagePack> queue;
            packlist.TryGetValue(ansId, out queue);
            return queue;
        }

        public static void Enqueue(string ansId, CmdMessagePack pack)
        {
            packlist.GetOrAdd(ansId, key => new ConcurrentQueue<CmdMessagePack>()).Enqueue(pack);
        }

        public static void Clear(string ansId)
        {
            ConcurrentQueue<CmdMessagePack> queue;
            packlist.TryRemove(ansId, out queue);
        }
    }
}
