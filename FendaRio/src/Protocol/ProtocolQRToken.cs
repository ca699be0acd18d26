/*
 * Exchanges the stored QR token for a login token and uid by posting to getscanlogintoken, and
 * reports through a callback on a background delegate. The qrtoken is copied from HttpRequest in
 * the constructor, so the QR code request must have stored one first. When data.status is the
 * string "1", SetTokenUID records the token and uid before the callback runs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;

namespace FendaRio.Protocol
{
    public class ProtocolQRToken : RequestBase
    {
        public string qrtoken { get; set; }
        public ProtocolQRToken()
        {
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
                        string s = HttpRequest.PostUrl("/wisepc/login/getscanlogintoken", this);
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
                            RetQRToken ret = JsonConvert.DeserializeObject<RetQRToken>(s);
                            // data.status is compared as a string, so a response with data.status
                            // "0" still reaches the callback as a RetQRToken but stores nothing. A
                            // missing data throws here and reaches the general catch.
                            if (ret.data.status == "1")
                                HttpRequest.SetTokenUID(ret.data.token, ret.data.uid);
                            // The two status values are separate: the top-level status picks this
                            // branch, and data.status decides whether the credentials are stored.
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
}
