/*
 * Posts id and userid to the stuscore endpoint on a pool thread and reports the outcome only
 * through the callback. A reply with status 1 counts as a failure: its data.intend string is
 * parsed and the reply goes back as a NormalError. Any other status yields a RetStuscore with
 * intend left at 0. A WelnetorException passes its own status and intend through, and any other
 * exception reports INNER_ERROR with ERROR_CANNOT_DECODE_JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.PaperPen;
using System;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Fetches one student's score data for an id and userid. On failure it can also broadcast a
    /// network error.
    /// </summary>
    internal class ProtocolStuscore : RequestBase
    {
        public string id { get; set; }
        public string userid { get; set; }
        public ProtocolStuscore(string _id, string _userid)
        {
            id = _id;
            userid = _userid;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/index/stuscore", this);
                        JObject o = JObject.Parse(s);
                        // The explicit int cast throws if status is absent or not numeric, so such
                        // replies end in the general catch.
                        int status = (int)o.SelectToken("status");
                        int intend = 0;

                        if (status == 1)
                        {
                            // If data is missing, the indexer on the next line throws a
                            // NullReferenceException. The general catch then reports it as a
                            // decode error.
                            var dataObject = (JObject)o["data"];
                            // 取回来的为字符串类型
                            var intendObject = dataObject["intend"];
                            intend = int.Parse(intendObject.ToString());

                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(s);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            // Because intend stays 0 here, callers can tell this path from a
                            // failure reply, whose intend comes from the server.
                            RetStuscore ret = JsonConvert.DeserializeObject<RetStuscore>(s);
                            callback(status, intend, ret);
                        }
                    }
                    catch (WelnetorException ex)
                    {
                        // Only messages containing "网络异常" are forwarded to StuAnswerControl on the
                        // "NETWORK_ERROR" channel; other WelnetorException errors only reach the
                        // callback.
                        if (ex.Message.Contains("网络异常"))
                        {
                            CmdMessagePack InfoMsg = new CmdMessagePack(GetType(), typeof(StuAnswerControl), "", ex.Message);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(InfoMsg, "NETWORK_ERROR");
                        }
                        logHelper.Error(GetType(), "", ex);
                        callback(ex.Status, ex.Intend, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        logHelper.Error(GetType(), "", ex);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                    }
                };
                // SendAsync returns at once, before the request completes. The callback runs later
                // on the pool thread, so UI work in it must be marshalled back.
                post.BeginInvoke(null, null);
            }
        }
    }

    public class RetStuscore : ReceiveBase
    {
        public DataStuscore data { get; set; }
    }
    /// <summary>
    /// point_data comes back as a raw string; whoever consumes it must parse it.
    /// </summary>
    public class DataStuscore
    {
        public string id { get; set; }
        public string point_data { get; set; }
    }
}
