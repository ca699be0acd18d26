using System.Collections.Generic;
using FendaRio.Common;
using FendaRio.Protocol;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 网络失败的纸笔请求，按AnsID排队，点“重试”时由StuAnswerControl.ExecuteRequest重发
    /// </summary>
    public class PaperPenTool
    {
        public static Dictionary<string, List<ContainInfo>> NetErrorOperateDic = new Dictionary<string, List<ContainInfo>>();

        /// <summary>
        /// 记下失败的请求；pack是与请求一起要重发的识别结果（预览失败时）
        /// </summary>
        public static void AddRequestList(string ansId, RequestBase requestbase, CmdMessagePack pack = null)
        {
            lock (NetErrorOperateDic)
            {
                if (!NetErrorOperateDic.ContainsKey(ansId))
                    NetErrorOperateDic.Add(ansId, new List<ContainInfo>());
                NetErrorOperateDic[ansId].Add(new ContainInfo { requestbase = requestbase, pack = pack });
            }
        }

        public static void ClearRequestList(string ansId)
        {
            lock (NetErrorOperateDic)
            {
                NetErrorOperateDic.Remove(ansId);
            }
        }
    }

    /// <summary>
    /// 一个待重发的请求
    /// </summary>
    public class ContainInfo
    {
        public RequestBase requestbase;
        public CmdMessagePack pack;
    }
}
