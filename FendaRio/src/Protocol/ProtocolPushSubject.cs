/*
 * Posts a push request carrying a lesson-preparation id, a package file name and a course id, and
 * reports the outcome only through a callback run on a background delegate. Status 1 yields a
 * NormalError with data.intend parsed from a string, and any other status yields a RetPushSubject
 * with intend 0. Exceptions become status and intend codes handed to the same callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using System;

namespace FendaRio.Protocol
{
    internal class PushSubject : RequestBase
    {       
        //备课id，自动获取
        public string id { get; set; }
        //压缩包文件名，文件放在与应用程序同级目录
        public string path { get; set; }
        //课程id，自动获取
        public string classbagid { get; set; }
        public PushSubject(string _id, string _path,string _classbagid)
        {
            id = _id;
            path = _path;
            classbagid = _classbagid;
        }

        /// <summary>
        /// With a null callback the method returns without posting, so a push that has no listener
        /// is never sent.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/index/ajpush", this);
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
                            // If the response lacks data or msg, the object is still built with
                            // those members left null, and no exception is raised for the missing
                            // fields.
                            RetPushSubject ret = JsonConvert.DeserializeObject<RetPushSubject>(s);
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
                        // Any other exception, such as a failure to read the status or intend
                        // fields, lands here, and the exception object itself is passed as the
                        // third argument.
                        callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                    }
                };
                post.BeginInvoke(null, null);
            }
        }
    }

    public class RetPushSubject : ReceiveBase
    {
        public class Data
        {
            public string msg { get; set; }
        }
        public Data data { get; set; }
    }
}
