/*
 * Drives a QR-code login in stages that share one token held on HttpRequest. ProtocolQRCode posts
 * to getlogincode and, when the status is not 1, stores the returned qrtoken with SetQRToken.
 * ProtocolQRCodeLose copies that stored token in its constructor and posts it to polllogincode,
 * getting back a RetQRCodeLose whose data.code is a string. Both report through a callback invoked
 * on a background delegate and fold exceptions into status and intend codes. A ProtocolQRCodeLose
 * built before any token has been stored carries a null qrtoken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;

namespace FendaRio.Protocol
{
    public class ProtocolQRCode : RequestBase
    {
        public ProtocolQRCode()
        {

        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/login/getlogincode", this);
                        JObject o = JObject.Parse(s);
                        int status = (int)o.SelectToken("status");
                        int intend = 0;
                        if (status == 1)
                        {
                            var dataObject = (JObject)o["data"];
                            // 取回来的为字符串类型
                            var intendObject = dataObject["intend"];
                            intend = int.Parse(intendObject.ToString());

                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(s);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            RetQRCode ret = JsonConvert.DeserializeObject<RetQRCode>(s);
                            // The token is stored before the callback runs, so code reacting to
                            // the callback can already construct ProtocolQRCodeLose or
                            // ProtocolQRToken and pick it up. If data is missing this line throws,
                            // the general catch reports INNER_ERROR, and no token is stored.
                            HttpRequest.SetQRToken(ret.data.qrtoken);
                            callback(status, intend, ret);
                        }
                    }
                    catch (WelnetorException ex)
                    {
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
                post.BeginInvoke(null, null);
            }
        }
    }
    public class RetQRCode : ReceiveBase
    {
        public class Data
        {
            /// <summary>
            /// url and qrtoken both come from data, but only qrtoken is kept on HttpRequest by the
            /// request above.
            /// </summary>
            public string url { get; set; }
            public string qrtoken { get; set; }
        }
        public Data data { get; set; }
    }

    /// <summary>
    /// Polls with the token captured when the object was constructed. A token stored later by
    /// ProtocolQRCode does not reach an existing instance, so each new code needs a new instance.
    /// </summary>
    internal class ProtocolQRCodeLose : RequestBase
    {
        public string qrtoken { get; set; }

        public ProtocolQRCodeLose()
        {
            // A null or empty stored token leaves qrtoken at its default null rather than copying
            // an empty string.
            if (!string.IsNullOrEmpty(HttpRequest._QRToken))
                qrtoken = HttpRequest._QRToken;
        }
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/login/polllogincode", this);
                        JObject o = JObject.Parse(s);
                        int status = (int)o.SelectToken("status");
                        int intend = 0;

                        if (status == 1)
                        {
                            var dataObject = (JObject)o["data"];
                            // 取回来的为字符串类型
                            var intendObject = dataObject["intend"];
                            intend = int.Parse(intendObject.ToString());

                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(s);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            RetQRCodeLose ret = JsonConvert.DeserializeObject<RetQRCodeLose>(s);
                            callback(status, intend, ret);
                        }
                    }
                    catch (WelnetorException ex)
                    {
                        logHelper.Error(GetType(), "", ex);
                        callback(ex.Status, ex.Intend, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        logHelper.Error(GetType(), "", ex);
                        // Unlike the other requests, the intend passed on a general exception here
                        // is INNER_ERROR rather than ERROR_CANNOT_DECODE_JSON, so callers
                        // comparing intend must allow for both.
                        callback(ErrorCode.INNER_ERROR, ErrorCode.INNER_ERROR, ex);
                    }
                };
                post.BeginInvoke(null, null);
            }
        }
    }

    public class RetQRCodeLose : ReceiveBase
    {
        public class Data
        {
            /// <summary>
            /// code is mapped as a string, so callers compare it as text rather than as a number.
            /// </summary>
            public string code { get; set; }
        }
        public Data data { get; set; }
    }
}
