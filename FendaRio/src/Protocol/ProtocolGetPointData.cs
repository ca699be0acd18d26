/*
 * Requests point data for one id and hands the parsed result to a callback from a background
 * delegate. It follows the same flow as ProtocolGetExaming.SendAsync: POST the request, read
 * status, parse data.intend only when status is 1, and route failures through two catch blocks.
 * RetPointInfo and pData describe the reply's data as a list of entries, each carrying a student
 * uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.PaperPen;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 获取背记数据
    /// </summary>
    public class ProtocolGetPointData : RequestBase
    {
        /// <summary>
        /// The constructor's _id argument is stored here under the name rid.
        /// </summary>
        private string _rid;

        public string rid
        {
            get { return _rid; }
            set { _rid = value; }
        }

        public ProtocolGetPointData(string _id)
        {
            this.rid = _id;
        }

        /// <summary>
        /// Does nothing without a callback. Otherwise the POST runs on the BeginInvoke worker, so
        /// the callback does not run on the caller's thread.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback == null)
                return;

            DelegatePost del = new DelegatePost((() =>
                {
                    try
                    {
                        //回复成功，解析jso
                        string json = HttpRequest.PostUrl("/wisepc/index/getpointdata", this);

                        JObject jo = (JObject)JToken.Parse(json);
                        int status = (int)jo.SelectToken("status");

                        int intend = 0;
                        if (status == 1)
                        {
                            //成功
                            IDictionary<string, JToken> data = (JObject)jo["data"];
                            JToken tk = data["intend"];
                            intend = int.Parse(tk.ToString());
                            callback(status, intend, JsonConvert.DeserializeObject<NormalError>(json));
                        }
                        else
                        {
                            callback(status, intend, JsonConvert.DeserializeObject<RetPointInfo>(json));
                        }
                    }
                    catch (WelnetorException e)
                    {
                        // Only WelnetorException messages containing this text are broadcast on
                        // NETWORK_ERROR. Logging and the callback still happen for every
                        // WelnetorException.
                        if (e.Message.Contains("网络异常"))
                        {
                            var msg = new CmdMessagePack(this.GetType(), typeof(StuAnswerControl), "", e.Message);
                            Messenger.Default.Send(msg, "NETWORK_ERROR");
                        }
                        logHelper.Error(this.GetType(), "", e);
                        callback(e.Status, e.Intend, e.Message);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        logHelper.Error(this.GetType(), "", e);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                    }
                }));
            // The call is fire-and-forget with no EndInvoke, so the callback is the only way
            // results come back.
            del.BeginInvoke(null, null);
        }
    }
    //端口发回背记列表数据
    public class RetPointInfo : ReceiveBase
    {
        private List<pData> _data;

        /// <summary>
        /// 背记数据
        /// </summary>
        public List<pData> data
        {
            get { return _data; }
            set { _data = value; }
        }
    }

    public class pData
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        public string uid { get; set; }
    }
}
