/*
 * Supplies ProtocolExeScore requests through the shared FlyweightBase cache and fetches question
 * scores asynchronously. GetFlyweight builds a key from the type name and the three constructor
 * values, and passes FlyweightBase a delegate that can create the request. SendAsync posts while
 * holding App.lockobj. It then gives the callback either a NormalError with the data.intend code
 * when status is 1, or the full RetExamScore otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    public class ProtocolExeScoreFlyweight
    {
        public static ProtocolExeScore GetFlyweight(string _id, string _classbag,string _quesType)
        {
            // Each value follows a ':', so different splits such as "1"+"23" and "12"+"3" give
            // different keys.
            string key = typeof(ProtocolExeScore).Name + ":" + _id + ":" + _classbag + ":" + _quesType;
            // The delegate writes a new request under the key into the map FlyweightBase passes
            // in, replacing any entry there; it does no lookup itself.
            RequestBase request = common.FlyweightBase.GetFlyweight(key, delegate (Dictionary<string, RequestBase> mapRequest) {
                mapRequest[key] = new ProtocolExeScore(_id,_classbag,_quesType);
            });
            // The as cast yields null if the object stored under this key is not a
            // ProtocolExeScore.
            return request as ProtocolExeScore;
        }
    }
    /***************************************************
    * 90.3  试题成绩  
    ***************************************************/
    public class ProtocolExeScore : RequestBase
    {
        public string id { get; set; }
        public string classbag { get; set; }
        public string quesType { get; set; }

        public ProtocolExeScore(string _id, string _classbag,string _quesType)
        {
            this.id = _id;
            this.classbag = _classbag;
            this.quesType = _quesType;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (null == callback)
                return;

            DelegatePost del = new DelegatePost(() =>
            {               
                try
                {
                    string proto_str = "";
                    // Only the POST runs under App.lockobj, so it waits for any other code holding
                    // that lock, while parsing and the callback run after the lock is released.
                    lock (App.lockobj)
                    {
                        proto_str =  HttpRequest.PostUrl("/wisepc/index/exescore", this);
                    }
                   
                    Newtonsoft.Json.Linq.JObject jsonObj = Newtonsoft.Json.Linq.JObject.Parse(proto_str);
                    int status = jsonObj.SelectToken("status").Value<int>();
                    int nIntend = 0;
                    // Status 1 gives nIntend from data.intend and a NormalError payload; any other
                    // status keeps nIntend at 0.
                    if (1 == status)
                    {
                        Newtonsoft.Json.Linq.JObject dataObjs = (Newtonsoft.Json.Linq.JObject)jsonObj["data"];
                        Newtonsoft.Json.Linq.JToken jsonToken = dataObjs["intend"];
                        nIntend = int.Parse(jsonToken.ToString());
                        NormalError data = Newtonsoft.Json.JsonConvert.DeserializeObject<NormalError>(proto_str);
                        callback(status, nIntend, data);
                    }
                    else
                    {
                        RetExamScore retExamScore = Newtonsoft.Json.JsonConvert.DeserializeObject<Protocol.RetExamScore>(proto_str);
                        callback?.Invoke(status, nIntend, retExamScore);
                    }
                }
                catch (WelnetorException exc)
                {
                    // A network failure is recognized here by the exception's message text, and
                    // the NETWORK_ERROR message names StuAnswerControl as its target type.
                    if (exc.Message.Contains("网络异常"))
                    {

                        var cmd = new FendaRio.Common.CmdMessagePack(this.GetType(), typeof(PaperPen.StuAnswerControl), "", exc.Message);
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cmd, "NETWORK_ERROR");
                    }

                    FendaRio.Common.logHelper.Error(this.GetType(), "", exc);
                    callback(exc.Status, exc.Intend, exc.Message);
                }
                catch (Exception exc)
                {
                   Console.WriteLine(exc.Message);
                    FendaRio.Common.logHelper.Error(this.GetType(), "", exc);
                    // Parse failures and other exceptions reach the callback as INNER_ERROR and
                    // ERROR_CANNOT_DECODE_JSON, with the exception itself as the payload.
                    callback?.Invoke(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, exc);
                }

            });

            del.BeginInvoke(null, null);
        }
    }
}
