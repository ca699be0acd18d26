/*
 * Holds one concurrent queue of command packs per answer ID in a static map shared by the whole
 * process. GetQueue creates the queue the first time an ID is asked for, so every caller gets the
 * same instance. Clear drops it, and the next GetQueue for that ID starts empty.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using FendaRio.Common;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 已交给识别、等待提交的学生笔迹，按AnsID排队（StuAnswerControl每500ms取一个提交）
    /// </summary>
    public class SubmitResultTool
    {
        /// <summary>
        /// A plain Dictionary, so every lookup and change runs under lock(queues); the returned
        /// queues are used outside the lock, which ConcurrentQueue allows.
        /// </summary>
        private static Dictionary<string, ConcurrentQueue<CmdMessagePack>> queues = new Dictionary<string, ConcurrentQueue<CmdMessagePack>>();

        public static ConcurrentQueue<CmdMessagePack> GetQueue(string ansId)
        {
            lock (queues)
            {
                if (!queues.ContainsKey(ansId))
                    queues.Add(ansId, new ConcurrentQueue<CmdMessagePack>());
                return queues[ansId];
            }
        }

        public static void Clear(string ansId)
        {
            lock (queues)
            {
                queues.Remove(ansId);
            }
        }
    }
}
