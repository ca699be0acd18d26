/*
 * Sends a score for one record id to updatestuscore and reports the result through a callback from
 * a background delegate. Status 1 gives a NormalError with the parsed data.intend, and any other
 * status gives a RetSetStudentScore with intend 0. Exceptions become status and intend codes
 * passed to the same callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;

namespace FendaRio.Protocol
{
    internal class SetStudentScore : RequestBase
    {
        public string id { get; set; }
        /// <summary>
        /// score is held as a string and goes out as given, with no range or number check in this
        /// class.
        /// </summary>
        public string score { get; set; }
        public SetStudentScore(string _id, string _score)
        {
            id = _id;
            score = _score;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback skips the whole request, so the score is not sent at all.
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/index/updatestuscore", this);
                        JObject o = JObject.Parse(s);
                        int status = (int)o.SelectToken("status");
                        int intend = 0;

                        if (status == 1)
                        {
                            var dataObject = (JObject)o["data"];
                            // 取回来的为字符串类型
                            var intendObject = dataObject["intend"];
                            // A data.intend of "3" becomes 3. A non-numeric value throws and is
                            // reported by the general catch as INNER_ERROR with
                            // ERROR_CANNOT_DECODE_JSON.
                            intend = int.Parse(intendObject.ToString());

                            NormalError normalError = JsonConvert.DeserializeObject<NormalError>(s);
                            callback(status, intend, normalError);
                        }
                        else
                        {
                            RetSetStudentScore ret = JsonConvert.DeserializeObject<RetSetStudentScore>(s);
                            callback(status, intend, ret);
                        }
                    }
                    catch (WelnetorException ex)
                    {
                        logHelper.Error(GetType(), "", ex);
                        // Exceptions of type WelnetorException hand their own Status and Intend
                        // through, so callers see the server-side codes instead of -1.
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

    public class RetSetStudentScore : ReceiveBase
    {
        public class Data
        {
            public string msg { get; set; }
        }
        public Data data { get; set; }
    }
}
