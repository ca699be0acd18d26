/*
 * Abstract base for requests that share one post-and-parse routine. SendAsyncBase posts an object
 * to a URL on a background delegate. Status 1 goes to a NormalError callback, any other status is
 * handed to the virtual OnSucceed, and exceptions become callback calls. The start-time stamp is
 * read and written by FlyweightBase to throttle repeated use of one instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public abstract class RequestBase
    {
        ulong _requestStartTime;
        protected int InnerIntend;
        public ulong GetRequestStartTime()
        {
            return _requestStartTime;
        }
        public void SetRequestStartTime(ulong value)
        {
            _requestStartTime = value;
        }

        /// <summary>
        /// The default does nothing, so a subclass that does not override it never calls back for
        /// statuses other than 1.
        /// </summary>
        public virtual void OnSucceed(int status, int nIntend, string strRespond, RespondCallbackHandler callback)
        {
        }

        protected void SendAsyncBase(RespondCallbackHandler callback, string url, object obj)
        {
            if (callback == null)
                return;
            DelegatePost handler = new DelegatePost(() =>
            {
                try
                {
                    string result = HttpRequest.PostUrl(url, obj);
                    JObject jsonObject = JObject.Parse(result);
                    int status = jsonObject.SelectToken("status").Value<int>();
                    int intend = 0;

                    if (status == 1)
                    {
                        IDictionary<string, JToken> resultdata = (JObject)jsonObject["data"];
                        JToken intendToken = resultdata["intend"];
                        intend = int.Parse(intendToken.ToString());

                        NormalError normalError = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, normalError);
                    }
                    else
                        OnSucceed(status, intend, result, callback);
                }
                catch (WelnetorException ex)
                {
                    // Logging uses the type of the posted object, not of the request, so log
                    // entries name the parameter class, such as ParamPreview.
                    logHelper.Error(obj.GetType(), "", ex);
                    callback(ex.Status, ex.Intend, ex.Message);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    logHelper.Error(obj.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            handler.BeginInvoke(null, null);
        }
    }
}
