/*
 * Posts a race request to /wisepc/index/race on a background delegate and reports the outcome
 * through a RespondCallbackHandler. The request body is built from this object's own properties.
 * The reply's status chooses the payload: status 1 reads data.intend and passes a NormalError, and
 * any other status passes a RetRace. A WelnetorException is logged and reported with its own
 * status, intend and message. Any other exception is reported as INNER_ERROR with
 * ERROR_CANNOT_DECODE_JSON and the exception object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    class ProtocolRace
    {
        // 经验班本ID参数
        string classbag_cp;
        // 班级ID
        string classid_cp;
        // UID
        string uid_cp;
        // 发起抢答的类型
        string type_cp;
        // 数量
        string num_cp;
        public string classbag
        {
            get
            {
                return classbag_cp;
            }

            set
            {
                classbag_cp = value;
            }
        }

        public string classid
        {
            get
            {
                return classid_cp;
            }

            set
            {
                classid_cp = value;
            }
        }

        public string uid
        {
            get
            {
                return uid_cp;
            }

            set
            {
                uid_cp = value;
            }
        }

        public string type
        {
            get
            {
                return type_cp;
            }

            set
            {
                type_cp = value;
            }
        }

        public string num
        {
            get
            {
                return num_cp;
            }

            set
            {
                num_cp = value;
            }
        }

        public ProtocolRace(string _classbag, string _classid, string _uid, string _type, string _num)
        {
            classbag = _classbag;
            classid = _classid;
            uid = _uid;
            type = _type;
            num = _num;
        }
        // 发送请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback means no request is sent at all, since there would be nowhere to
            // deliver the result.
            if (callback == null)
                return;

            DelegatePost handler = new DelegatePost(() =>
            {
                try
                {
                    // this is passed as the body, so classbag, classid, uid, type and num are what
                    // the server receives.
                    string result = HttpRequest.PostUrl("/wisepc/index/race", this);

                    JObject jsonObject = JObject.Parse(result);
                    int status = jsonObject.SelectToken("status").Value<int>();
                    int intend = 0;

                    if (status == 1)
                    {
                        IDictionary<string, JToken> resultdata = (JObject)jsonObject["data"];
                        JToken intendToken = resultdata["intend"];
                        // intend is read as text and then parsed, so both 3 and "3" give 3. A
                        // missing data or intend, or non-numeric text, throws and ends in the
                        // generic catch.
                        intend = int.Parse(intendToken.ToString());

                        NormalError normalError = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, normalError);
                    }
                    else
                    {
                        RetRace retdata = JsonConvert.DeserializeObject<RetRace>(result);

                        callback(status, intend, retdata);
                    }
                }
                catch (WelnetorException ex)
                {
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ex.Status, ex.Intend, ex.Message);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            // BeginInvoke runs the lambda off the calling thread and its result is never
            // collected. SendAsync therefore returns at once, and callback runs on a worker
            // thread.
            handler.BeginInvoke(null, null);
        }
    }

    /// <summary>
    /// Common reply base carrying only the numeric status that the Ret classes share.
    /// </summary>
    public class ReceiveBase
    {
        int status_cp;

        public int status
        {
            get
            {
                return status_cp;
            }

            set
            {
                status_cp = value;
            }
        }
    }

    public class RetRace : ReceiveBase
    {
        /// <summary>
        /// data stays untyped, so Json.NET fills it with whatever token the reply holds, such as a
        /// JObject or JArray.
        /// </summary>
        object data_cp;

        public object data
        {
            get
            {
                return data_cp;
            }

            set
            {
                data_cp = value;
            }
        }
    }
}
