/*
 * Asks the server for the in-class online status of a class bag, and StudentOnlineFlyweight hands
 * out StudentOnline request objects keyed by class bag through FlyweightBase. The request posts to
 * getinclassstatus and calls back from a background delegate. The result is either a NormalError,
 * when status is 1 and intend is parsed from data.intend, or a RetStudentOnline whose online and
 * total values arrive as strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class StudentOnlineFlyweight
    {
        public static StudentOnline GetFlyweight(string _classbag)
        {
            // The key joins the type name and the class bag, so classbag "42" gives
            // "StudentOnline42", and a null classbag gives just "StudentOnline".
            string key = typeof(StudentOnline).Name + _classbag;
            // The lambda stores the new request under the same key passed to GetFlyweight. The as
            // cast yields null if the entry under that key is some other RequestBase type.
            return FlyweightBase.GetFlyweight(key, (Dictionary<string, RequestBase> mapRequest) =>
            {
                mapRequest[key] = new StudentOnline(_classbag);
            }) as StudentOnline;
        }
    }

    public class StudentOnline : RequestBase
    {
        public string classbag { get; set; }
        public StudentOnline(string _classbag) 
        {
            classbag = _classbag;
        }

        public void SendAsync(RespondCallbackHandler callback)
        {
            // With a null callback nothing is posted, so the status is neither fetched nor
            // reported.
            if (callback != null)
            {
                DelegatePost post = delegate ()
                {
                    try
                    {
                        string s = HttpRequest.PostUrl("/wisepc/index/getinclassstatus", this);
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
                            RetStudentOnline ret = JsonConvert.DeserializeObject<RetStudentOnline>(s);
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

    public class RetStudentOnline : ReceiveBase
    {
        public class Data
        {
            /// <summary>
            /// online and total are strings such as "12" and "30", so callers must parse them
            /// before doing any arithmetic.
            /// </summary>
            public string online { get; set; }
            public string total { get; set; }
        }
        public Data data { get; set; }
    }
}
