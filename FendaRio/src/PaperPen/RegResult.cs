using System.Collections.Generic;
using FendaRio.Common;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 一个学生交给识别和提交的笔迹：ObjPoints是作答步骤，最后一项是完整作答的List&lt;RobotPoint&gt;
    /// </summary>
    public class RegResult
    {
        public RegResult(string ansId, string stuId, List<object> pts)
        {
            AnsId = ansId;
            StuId = stuId;
            ObjPoints = pts;
        }

        public string AnsId { get; set; }

        public string StuId { get; set; }

        public List<object> ObjPoints { get; set; }

        /// <summary>
        /// 装着本结果的消息包，网络失败后重新排队时再发一次
        /// </summary>
        public CmdMessagePack MsgPack { get; set; }
    }
}
