/*
 * Sends a personal reward flag for a set of students and reports the outcome through a callback.
 * The constructor stores every field as a string. SendAsync posts them on a thread-pool thread,
 * reads the status, and calls back once with status, intend and a payload whose type depends on
 * that status.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 给学生个人奖励标记
    /// </summary>
    public class ProtocolRewardFlag : RequestBase
    {
        /// <summary>
        /// 学生ids
        /// </summary>
        public string stuids { get; set; }
        /// <summary>
        /// 班包ID
        /// </summary>
        public string classbag { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string classid { get; set; }
        /// <summary>
        /// 奖励类型ID
        /// </summary>
        public string typeid { get; set; }
        /// <summary>
        /// 奖励类型名字
        /// </summary>
        public string typename { get; set; }
        /// <summary>
        /// 奖励标记数量
        /// </summary>
        public string num { get; set; }


        /// <summary>
        /// The ids are serialized right away, as a JSON list such as ["a","b"].
        /// </summary>
        public ProtocolRewardFlag(List<string> _stuids, string _classbag, string _classid, string _typeid, string _typename, string _num)
        {
            stuids = JsonConvert.SerializeObject(_stuids);
            classbag = _classbag;
            classid = _classid;
            typeid = _typeid;
            typename = _typename;
            num = _num;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            // With no callback the method returns before anything is posted.
            if (callback == null)
                return;

            // The body runs off the calling thread, so the callback runs there too; UI callers
            // must marshal back themselves, as LoginView does with Dispatcher.InvokeAsync.
            DelegatePost del = new DelegatePost((() =>
            {
                try
                {
                    string json = HttpRequest.PostUrl("/wisepc/index/ajflag", this);

                    // The reply must be a JSON object with a numeric status; otherwise the cast or
                    // conversion throws and the general catch reports it.
                    JObject jo = (JObject)JToken.Parse(json);
                    int status = (int)jo.SelectToken("status");

                    int intend = 0;
                    // For example {"status":1,"data":{"intend":3}} calls back (1, 3, NormalError);
                    // any other status, such as 0, calls back (0, 0, RetRewardFlag) with intend
                    // left at 0.
                    if (status == 1)
                    {
                        IDictionary<string, JToken> data = (JObject)jo["data"];
                        JToken tk = data["intend"];
                        // int.Parse needs data.intend to be an integer; a missing or non-numeric
                        // value throws into the general catch.
                        intend = int.Parse(tk.ToString());
                        callback(status, intend, JsonConvert.DeserializeObject<NormalError>(json));
                    }
                    else
                    {
                        callback(status, intend, JsonConvert.DeserializeObject<RetRewardFlag>(json));
                    }
                }
                catch (WelnetorException e)
                {
                    // Exceptions that carry status and intend keep both codes, and the callback
                    // gets only the message string as payload.
                    logHelper.Error(this.GetType(), "", e);
                    callback(e.Status, e.Intend, e.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    logHelper.Error(this.GetType(), "", e);
                    // Any other failure is logged and reported with the ErrorCode pair for
                    // undecodable JSON, passing the exception object itself as payload.
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                }
            }));
            // Returns at once; the result only ever arrives through the callback.
            del.BeginInvoke(null, null);

        }
    }


    //服务器返回数据
    public class RetRewardFlag : ReceiveBase
    {
        public Data data { get; set; }

        public class Data
        {
            public string msg { get; set; }
        }
    }
}
