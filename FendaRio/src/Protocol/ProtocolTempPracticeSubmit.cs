/*
 * Submits the answers to a temporary practice and returns the server's reply through a callback.
 * The constructor fills the request with the record id, the answer string, duration, method and
 * student id, defaults type and pause to 0, and stamps v with the configured API version.
 * SendAsync posts it on a background thread while holding a shared lock, then types the reply by
 * its status as a NormalError or a RetPenTempAnsSubmit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    class ProtocolTempPracticeSubmit : RequestBase
    {
        private string _rid;
        private string _ans;                //临时练习的答案，通过和前端进行约定的字符串格式传递
        private string _duration;
        private string _method;
        private int _type;
        private int _pause;
        private string _stuid;
        private string _v;

        public string rid { get => _rid; set => _rid = value; }
        public string ans { get => _ans; set => _ans = value; }
        public string duration { get => _duration; set => _duration = value; }
        public string method { get => _method; set => _method = value; }
        public int type { get => _type; set => _type = value; }
        public int pause { get => _pause; set => _pause = value; }        public string stuid { get => _stuid; set => _stuid = value; }
        public string v { get => _v; set => _v = value; }

        public ProtocolTempPracticeSubmit(string _rid, string _ans, string _duration, string _method, string _stuid, int _type = 0, int _pause = 0)
        {
            this.rid = _rid;
            this.ans = _ans;
            this.duration = _duration;
            this.method = _method;
            this.stuid = _stuid;
            this.type = _type;
            this.pause = _pause;
            // v is read from settings at construction, so a later settings change does not alter
            // an existing request.
            this.v = Properties.Settings.Default.APIver;
            
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback == null) return;
            DelegatePost caller = new DelegatePost(delegate()
            {
                try
                {
                    string result = "";
                    // Only the post runs under App.lockobj, so this submit waits for any other
                    // code holding that lock; parsing and the callback run after it is released,
                    // so a slow callback does not block other holders.
                    lock (App.lockobj)
                    {
                        result = HttpRequest.PostUrl<ProtocolTempPracticeSubmit>("/wisepc/index/dopractice", this);
                    };

                    JObject obj = JObject.Parse(result);
                    int status = obj.SelectToken("status").Value<int>();
                    int intend = 0;
                    // Status 1 pulls intend from data as a number; every other status keeps intend
                    // 0.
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
                        RetPenTempAnsSubmit data = JsonConvert.DeserializeObject<RetPenTempAnsSubmit>(result);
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
                    // Any failure besides WelnetorException, including a missing or non-numeric
                    // intend, is reported as INNER_ERROR with ERROR_CANNOT_DECODE_JSON and the
                    // exception as data.
                    Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            caller.BeginInvoke(null, null);
        }

    }
}
