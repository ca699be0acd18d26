using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using FendaRio.Common;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 把学生提交的笔迹送去识别（RegObjTool），识别对象的纸张建好并追加完笔迹后放进提交队列
    /// </summary>
    public class SendPoint2RegTool
    {
        /// <summary>
        /// pack.msg是RegResult
        /// </summary>
        public static void Enqueue(string ansId, CmdMessagePack pack)
        {
            RegResult r = pack.msg as RegResult;
            r.MsgPack = pack;
            ConcurrentQueue<CmdMessagePack> queue = SubmitResultTool.GetQueue(ansId);
            Task.Run(() =>
            {
                try
                {
                    RegObj obj = RegObjTool.GetRegObj(r.AnsId + ":" + r.StuId);
                    if (obj != null && r.ObjPoints != null && r.ObjPoints.Count > 0)
                        RegObjTool.Recog(obj, r.ObjPoints[r.ObjPoints.Count - 1] as List<RobotPoint>);
                }
                catch (System.Exception ex)
                {
                    logHelper.Error(typeof(SendPoint2RegTool), r.AnsId + ":" + r.StuId + "笔迹识别异常", ex);
                }
                queue.Enqueue(pack);
            });
        }

        public static ConcurrentQueue<CmdMessagePack> GetRegQueue(string ansId)
        {
            return SubmitResultTool.GetQueue(ansId);
        }
    }
}
