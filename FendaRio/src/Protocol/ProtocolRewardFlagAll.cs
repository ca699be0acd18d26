/*
 * Builds a class-wide reward-marking request and posts it asynchronously, then reports the parsed
 * reply to a callback. The constructor flattens a map from flag value to student id lists into one
 * JSON string stored in stuids. SendAsync follows the same flow as the other request classes here,
 * except that a WelnetorException is only logged and passed to the callback, never broadcast.
 * RetRewardFlagAll models the reply's data as a single msg string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    /// <summary>
    /// 班级所有人奖励标记
    /// </summary>
    public class ProtocolRewardFlagAll : RequestBase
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


        public ProtocolRewardFlagAll(Dictionary<int, List<string>> _stuids, string _classbag, string _classid, string _typeid, string _typename)
        {
            stuids = ParseStuids(_stuids);
            classbag = _classbag;
            classid = _classid;
            typeid = _typeid;
            typename = _typename;
        }

        /// <summary>
        /// A null map gives an empty string. An empty map gives "[]", because the list is
        /// serialized even when it has no entries. For example, {1:["a","b"],0:["c"]} becomes
        /// [{"uids":["a","b"],"flags":1},{"uids":["c"],"flags":0}], in the dictionary's enumeration
        /// order.
        /// </summary>
        private string ParseStuids(Dictionary<int, List<string>> _stuids)
        {
            if(_stuids == null) return "";

            var list = new List<InnerJson>();
            foreach (var kv in _stuids)
            {
                // The key becomes flags and the value becomes uids. A null value list is written
                // as a null uids.
                list.Add(new InnerJson(kv.Value, kv.Key));
            }
            return JsonConvert.SerializeObject(list);
        }


        /// <summary>
        /// Returns without sending when callback is null. Otherwise the POST runs on a BeginInvoke
        /// worker thread.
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
                    string json = HttpRequest.PostUrl("/wisepc/index/ajallflag", this);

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
                        callback(status, intend, JsonConvert.DeserializeObject<RetRewardFlagAll>(json));
                    }
                }
                catch (WelnetorException e)
                {
                    // No NETWORK_ERROR message is sent for this request. The failure is logged and
                    // passed to the callback with the exception's own status, intend and message.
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
            // Fire-and-forget, with no EndInvoke, so the outcome comes back only through callback.
            del.BeginInvoke(null, null);

        }

        /// <summary>
        /// Private and used only to shape the JSON built in ParseStuids. Its property names, uids
        /// and flags, become the JSON keys.
        /// </summary>
        private class InnerJson
        {
            /// <summary>
            /// 学生ids
            /// </summary>
            public List<string> uids { get; set; }

            /// <summary>
            /// 标记
            /// </summary>
            public int flags { get; set; }


            public InnerJson(List<string> _uids, int _flags)
            {
                this.uids = _uids;
                this.flags = _flags;
            }
        }
    }


    //服务器返回数据
    public class RetRewardFlagAll : ReceiveBase
    {
        /// <summary>
        /// Stays null if the reply has no data object.
        /// </summary>
        public Data data { get; set; }

        public class Data
        {
            public string msg { get; set; }
        }
    }
}
