/*
 * Checks for a newer client version against the public resource server and decides whether an
 * update must be forced. SendAsync posts through PublicResHttpRequest rather than HttpRequest on a
 * background thread and answers through a callback; a reply with status 1 yields intend 100 and no
 * data, any other a RetCheckUpdate. RetCheckUpdate carries the update text, url and latest
 * version, and NeedForceUpdate reads its update_param map.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;
using System;
using System.Windows;

namespace FendaRio.Protocol
{
    public class ProtocolCheckUpdate:RequestBase
    {
        public ProtocolCheckUpdate() { }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate ()
            {
                try
                {
                    string result = PublicResHttpRequest.PostUrl<ProtocolCheckUpdate>("/comm/index/checkupdate", this);

                    JObject obj = JObject.Parse(result);
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    if (status == 1)
                    {
                        // Unlike the other requests, a status-1 reply is not deserialized: the
                        // callback gets a fixed intend of 100 and null data.
                        callback(status, 100, null);
                    }
                    else
                    {
                        RetCheckUpdate data = JsonConvert.DeserializeObject<RetCheckUpdate>(result);
                        callback(status, intend, data);
                    }
                }
                catch (WelnetorException err)
                {
                    logHelper.Error(this.GetType(), "", err);
                    callback(err.Status, err.Intend, err.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            caller.BeginInvoke(null, null);
        }
    }

    public class RetCheckUpdate : ReceiveBase
    {
        private Data _data;

        /// <summary>
        /// 返回ture 为强制更新
        /// </summary>
        /// <returns></returns>
        public bool? NeedForceUpdate()
        {
            // update_param is looked up by the current version, so its string form is parsed again
            // to be indexed. For {"x":"T"} with CurrentVersion "x" the result is true, "F" gives
            // false, and a missing key or any other value gives null.
            JObject item = JObject.Parse(data.update_param.ToString());
            string needForceUpdate = (string)item[Properties.Settings.Default.CurrentVersion];
            if (needForceUpdate == "T")
                return true;
            else if (needForceUpdate == "F")
                return false;
            else
                return null;
        }
        
        public Data data { get => _data; set => _data = value; }

        public class Data
        {
            private string _content;
            private string _url;
            private string _latestversion;

            private Object _update_param;

            public string content { get => _content; set => _content = value; }
            public string url { get => _url; set => _url = value; }
            public string latestversion { get => _latestversion; set => _latestversion = value; }

            public object update_param { get => _update_param; set => _update_param = value; }
        }
    }
}
