/*
 * Sends a request for the race result to /wisepc/index/getraceres and delivers it through a
 * callback. It uses the same background delegate, status handling and error reporting as the race
 * request. The posted body is this object, so classid, classbag and uid are the fields sent. For a
 * status other than 1 the reply is read into RetRaceAnswer, whose data is a list of RaceAns
 * entries. Each entry holds a participant's name, avatar and reward counts as strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    class ProtocolRaceAnswer
    {
        // 班级的ID绽到
        string classid_cp;
        // 经验班本ID
        string classbag_cp;
        // UID
        string uid_cp;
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

        /// <summary>
        /// The argument order is classid then classbag, the reverse of ProtocolRace's constructor,
        /// so swapping them posts the ids under the wrong names.
        /// </summary>
        public ProtocolRaceAnswer(string _classid, string _classbag, string _uid)
        {
            classid = _classid;
            classbag = _classbag;
            uid = _uid;
        }

        // 发送请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // A null callback returns without posting anything.
            if (callback == null)
                return;
            DelegatePost handler = new DelegatePost(() =>
            {
                try
                {
                    string result = HttpRequest.PostUrl("/wisepc/index/getraceres", this);

                    JObject jsonObject = JObject.Parse(result);
                    int status = jsonObject.SelectToken("status").Value<int>();
                    int intend = 0;

                    if (status == 1)
                    {
                        IDictionary<string, JToken> resultdata = (JObject)jsonObject["data"];
                        JToken intendToken = resultdata["intend"];
                        // Status 1 needs data to be an object with an intend field. Without it the
                        // lookup throws, and the generic catch reports INNER_ERROR with
                        // ERROR_CANNOT_DECODE_JSON.
                        intend = int.Parse(intendToken.ToString());

                        NormalError normalError = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, normalError);
                    }
                    else
                    {
                        // data must be a JSON array to fill the List<RaceAns> property. An object
                        // there makes Json.NET throw, and the reply is reported as a decode error.
                        RetRaceAnswer retdata = JsonConvert.DeserializeObject<RetRaceAnswer>(result);

                        callback(status, intend, retdata);
                    }
                }
                catch (WelnetorException ex)
                {
                    logHelper.Error(this.GetType(), "", ex);
                    // Only the message text reaches the callback here, while the generic catch
                    // below passes the exception object itself.
                    callback(ex.Status, ex.Intend, ex.Message);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            // Returns before the request finishes; callback is invoked on the delegate's worker
            // thread.
            handler.BeginInvoke(null, null);
        }
    }

    public class RetRaceAnswer : ReceiveBase
    {
        List<RaceAns> data_cp;

        public List<RaceAns> data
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

        /// <summary>
        /// Nested type with the same List&lt;RaceAns&gt; shape as RetRaceAnswer.data; RetRaceAnswer
        /// itself reads the list directly from data.
        /// </summary>
        public class Data
        {
            List<RaceAns> data_cp;

            public List<RaceAns> data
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

    /// <summary>
    /// One participant's race record. All fields are strings, so counts such as beatnum and awarded
    /// must be parsed before any arithmetic.
    /// </summary>
    public class RaceAns
    {
        // uid
        string uid_cp;
        // 姓名
        string name_cp;
        // 头像
        string avator_cp;
        // 连赢次数
        string beatnum_cp;
        // 最大奖励数量
        string maxaward_cp;
        // 已得奖励
        string awarded_cp;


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

        public string name
        {
            get
            {
                return name_cp;
            }

            set
            {
                name_cp = value;
            }
        }

        public string avator
        {
            get
            {
                return avator_cp;
            }

            set
            {
                avator_cp = value;
            }
        }

        public string beatnum
        {
            get
            {
                return beatnum_cp;
            }

            set
            {
                beatnum_cp = value;
            }
        }

        public string maxaward
        {
            get
            {
                return maxaward_cp;
            }

            set
            {
                maxaward_cp = value;
            }
        }

        public string awarded
        {
            get
            {
                return awarded_cp;
            }

            set
            {
                awarded_cp = value;
            }
        }
    }
}
