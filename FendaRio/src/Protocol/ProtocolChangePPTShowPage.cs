/*
 * Tells the server which slide page to show for a class and reports whether the switch succeeded.
 * The request carries a page number, a class id and a key, all as strings, and can be sent on a
 * background thread with SendAsync, which types the reply by its status and answers through a
 * callback, or with Send, which blocks and returns the deserialized reply. Both default to the
 * same path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class ProtocolChangePPTShowPage : RequestBase
    {
        private string _number;
        private string _classid;
        private string _key;

        public string number { get => _number; set => _number = value; }
        public string classid { get => _classid; set => _classid = value; }
        public string key { get => _key; set => _key = value; }

        public ProtocolChangePPTShowPage(string _number, string _classid, string _key)
        {
            this.number = _number;
            this.classid = _classid;
            this.key = _key;
        }

        /// <summary>
        /// The url can be overridden per call; with a null callback the method returns without
        /// posting.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback,string url="/wise/index/ajswitchppt")
        {
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate ()
            {
                try
                {
                    string result = HttpRequest.PostUrl<ProtocolChangePPTShowPage>(url, this);

                    JObject obj = JObject.Parse(result);
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    if (status == 1) //异常提示
                    {
                        IDictionary<string, JToken> dict = (JObject)obj["data"];
                        JToken token = dict["intend"];
                        intend = int.Parse(token.ToString());

                        NormalError data = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, data);
                    }
                    else
                    {
                        RetChangePPTShowPage data = JsonConvert.DeserializeObject<RetChangePPTShowPage>(result);
                        callback(status, intend, data);
                    }
                    
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    FendaRio.Common.logHelper.Error(this.GetType(), "", e);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                }
            });
            caller.BeginInvoke(null, null);
        }

        /// <summary>
        /// Unlike SendAsync it neither checks status nor catches exceptions, so errors propagate to
        /// the caller.
        /// </summary>
        public RetChangePPTShowPage Send(string url = "/wise/index/ajswitchppt")
        {
            string result = HttpRequest.PostUrl<ProtocolChangePPTShowPage>(url, this);
            return JsonConvert.DeserializeObject<RetChangePPTShowPage>(result);
        }
    }

    public class RetChangePPTShowPage : ReceiveBase
    {
        /// <summary>
        /// Typed as object, so Json.NET stores whatever the data field holds as a JToken instead of
        /// binding it to a class.
        /// </summary>
        private Object _data;
        public object data { get => _data; set => _data = value; }
    }

    public class DataShowPageSucceed
    {
        private string _msg;
        public string msg { get => _msg; set => _msg = value; }
    }

    /// <summary>
    /// Keeps intend as a string, unlike the integer intend that SendAsync parses from the reply.
    /// </summary>
    public class DataShowPageFailure
    {
        private string _intend;
        private string _error_msg;

        public string intend { get => _intend; set => _intend = value; }
        public string error_msg { get => _error_msg; set => _error_msg = value; }
    }
}
