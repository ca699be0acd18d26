/*
 * Posts a pull request for a lesson-preparation id and a course id, either on a background
 * delegate with a callback or synchronously with out parameters. Both paths post the same object
 * and read the top-level status before choosing a result shape. Status 1 yields a NormalError plus
 * the code parsed from data.intend. Any other status yields a RetPullSubject with intend left at
 * 0. Exceptions raised while posting or parsing are turned into status and intend codes rather
 * than rethrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.views;
using System;

namespace FendaRio.Protocol
{
    internal class PullSubject : RequestBase
    {       
        //备课id，自动获取
        public string id { get; set; }
        //课程id，自动获取
        public string classbag { get; set; }
        public PullSubject(string _id, string _classbagid)
        {
            id = _id;
            classbag = _classbagid;
        }

        /// <summary>
        /// When callback is null the method returns without posting anything. Otherwise the work
        /// runs on a delegate started with BeginInvoke, so the callback is called from that worker
        /// thread and not from the caller's thread.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/index/ajpull", this);
                        JObject o = JObject.Parse(s);
                        int status = (int)o.SelectToken("status");
                        int intend = 0;

                        // Status 1 is the branch that builds a NormalError. For example,
                        // {"status":1,"data":{"intend":"5"}} gives intend 5, and any other status
                        // keeps intend at 0.
                        if (status == 1)
                        {
                            // If data is not an object this cast throws, and if data is absent the
                            // next index throws. Both cases end in the general catch.
                            var dataObject = (JObject)o["data"];
                            // 取回来的为字符串类型
                            var intendObject = dataObject["intend"];
                            // A missing intend leaves intendObject null, so ToString throws, and a
                            // non-numeric value makes int.Parse throw. Either way the callback
                            // gets INNER_ERROR with ERROR_CANNOT_DECODE_JSON.
                            intend = int.Parse(intendObject.ToString());

                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(s);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            RetPullSubject ret = JsonConvert.DeserializeObject<RetPullSubject>(s);
                            callback(status, intend, ret);
                        }
                    }
                    catch (WelnetorException ex)
                    {
                        // An intend of -2 also tells WindowCourse that the pull failed, through
                        // the "CmdFromContainer" channel, and the end-class prompt, through
                        // "NETWORK_ERROR". This happens before the callback runs, and only on the
                        // async path.
                        if (ex.Intend == ErrorCode.ERROR_CANNOT_CONNECT_NETWORK)
                        {
                            CmdMessagePack cmsg = new CmdMessagePack(GetType(), typeof(WindowCourse), "", "PullFail");
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cmsg, "CmdFromContainer");
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cmsg, "NETWORK_ERROR");
                        }
                        logHelper.Error(GetType(), "", ex);
                        // Here the third argument is only the message string, whereas the general
                        // catch passes the whole exception object, so callers have to check its
                        // type.
                        callback(ex.Status, ex.Intend, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        logHelper.Error(GetType(), "", ex);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                    }
                };
                // No completion callback or state object is given, so the RespondCallbackHandler
                // is the caller's only way to learn the outcome.
                post.BeginInvoke(null, null);
            }
        }
        // 同步
        public object Send(out int status, out int intend, string url = "/wisepc/index/ajpull")
        {
            // intend starts at 0 so the non-1 branch returns it unchanged, and status is assigned
            // on every path below, as the out contract requires.
            intend = 0;

            try
            {
                string s = HttpRequest.PostUrl(url, this);
                JObject o = JObject.Parse(s);
                status = (int)o.SelectToken("status");

                if (status == 1)
                {
                    var dataObject = (JObject)o["data"];
                    // 取回来的为字符串类型
                    var intendObject = dataObject["intend"];
                    intend = int.Parse(intendObject.ToString());

                    return JsonConvert.DeserializeObject<NormalError>(s);
                }
                else
                {
                    return JsonConvert.DeserializeObject<RetPullSubject>(s);
                }
            }
            catch (WelnetorException ex)
            {
                logHelper.Error(GetType(), "", ex);
                status = ex.Status;
                intend = ex.Intend;
                // A null return always comes with status and intend taken from the exception, so
                // callers should read those instead of the return value.
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logHelper.Error(GetType(), "", ex);
                status = ErrorCode.INNER_ERROR;
                intend = ErrorCode.ERROR_CANNOT_DECODE_JSON;
                return null;
            }
        }
    }

    /// <summary>
    /// Deserialized from the whole response when status is not 1. Only data.msg is mapped, so other
    /// fields inside data are ignored under Json.NET's default settings.
    /// </summary>
    public class RetPullSubject : ReceiveBase
    {
        public class Data
        {
            public string msg { get; set; }
        }
        public Data data { get; set; }
    }
}
