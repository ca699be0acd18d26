/*
 * Asks the server for an analysis of one lesson, identified by id, and returns the reply through a
 * callback on a background thread. SendAsync posts the request object, branches on the reply's
 * status and deserializes either a NormalError or a RetAnalyse, whose data carries a single msg
 * string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    class ProtocolAnalyse : RequestBase
    {
        private string _id;
        /// <summary>
        /// EA课ID
        /// </summary>
        public string id { get => _id; set => _id = value; }
        public ProtocolAnalyse(string _id)
        {
            id = _id;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate ()
            {
                try
                {
                    string result = HttpRequest.PostUrl<ProtocolAnalyse>("/wisepc/index/ajanalye", this);

                    JObject obj = JObject.Parse(result);
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    if (status == 1) //异常提示
                    {
                        IDictionary<string, JToken> dict = (JObject)obj["data"];
                        JToken token = dict["intend"];
                        // int.Parse on the token's text accepts a number or a numeric string;
                        // anything else throws and ends in the catch below.
                        intend = int.Parse(token.ToString());

                        NormalError data = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, data);
                    }
                    else
                    {
                        RetAnalyse data = JsonConvert.DeserializeObject<RetAnalyse>(result);
                        callback(status, intend, data);
                    }
                }
                catch (Exception e)
                {
                    // This is the only catch, so failures of the post itself are reported the same
                    // way as unreadable JSON: INNER_ERROR with ERROR_CANNOT_DECODE_JSON and the
                    // exception as data.
                    Console.WriteLine(e.Message);
                    FendaRio.Common.logHelper.Error(this.GetType(), "", e);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                }
            });
            caller.BeginInvoke(null, null);
        }
    }

    public class RetAnalyse : ReceiveBase
    {
        private DataAnalyse _data;
        public DataAnalyse data { get => _data; set => _data = value; }
    }

    public class DataAnalyse
    {
        private string _msg;
        public string msg { get => _msg; set => _msg = value; }
    }
}
