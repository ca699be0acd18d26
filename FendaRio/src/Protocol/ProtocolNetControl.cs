/*
 * Posts the network-control switch for one class bag and class, then reads back the server's
 * answer. The three values go out as request fields through HttpRequest.PostUrl, and Send returns
 * the reply parsed as RetNetControl, whose data.netControl carries the stored state.
 */
using Newtonsoft.Json;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 网络管控开关：打开或关闭本课学生的网络
    /// </summary>
    public class ProtocolNetControl : RequestBase
    {
        /// <summary>
        /// 班包ID
        /// </summary>
        public string classbag { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string classid { get; set; }
        /// <summary>
        /// 网络控制指令，0表示开启，1表示关闭
        /// </summary>
        public string netControl { get; set; }

        public ProtocolNetControl(string _classbag, string _classid, string _netControl)
        {
            classbag = _classbag;
            classid = _classid;
            netControl = _netControl;
        }

        /// <summary>
        /// 同步发送，返回服务器现在保存的状态；失败时data.netControl为空
        /// </summary>
        public RetNetControl Send(string url = "/wisepc/index/ajnetcontrol")
        {
            // Blocks the calling thread until the reply arrives; errors from the post or from
            // parsing are not caught here and reach the caller.
            string strResult = HttpRequest.PostUrl(url, this);
            return JsonConvert.DeserializeObject<RetNetControl>(strResult);
        }
    }

    //服务器返回数据
    public class RetNetControl : ReceiveBase
    {
        public Data data { get; set; }

        public class Data
        {
            public string netControl { get; set; }
        }
    }
}
