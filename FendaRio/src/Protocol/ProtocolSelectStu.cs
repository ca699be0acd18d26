/*
 * Sends a lottery request to /wisepc/index/lottery and delivers the result through a callback on a
 * background delegate. The body is this object, so classbag, classid, uid and num are posted. num
 * is a string, so a count of 3 goes out as "3". Status 1 yields a NormalError after reading
 * data.intend, and other statuses yield a RetSelect listing SelectData entries. Exceptions are
 * logged and turned into callback calls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Protocol.common;
using System;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    class ProtocolSelectStu
    {
        // 经验班本ID参数
        string classbag_cp;
        // 班级ID
        string classid_cp;
        // UID
        string uid_cp;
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

        /// <summary>
        /// The argument order matches ProtocolRace's constructor without the type argument:
        /// classbag, classid, uid, num.
        /// </summary>
        public ProtocolSelectStu(string _classbag, string _classid, string _uid, string _num)
        {
            classbag = _classbag;
            classid = _classid;
            uid = _uid;
            num = _num;
        }
        // 发送请求
        public void SendAsync(RespondCallbackHandler callback)
        {
            // Without a callback nothing is posted, because the result could not be delivered.
            if (callback == null)
                return;

            DelegatePost handler = new DelegatePost(() =>
            {
                try
                {
                    string result = HttpRequest.PostUrl("/wisepc/index/lottery", this);

                    JObject jsonObject = JObject.Parse(result);
                    int status = jsonObject.SelectToken("status").Value<int>();
                    int intend = 0;

                    if (status == 1)
                    {
                        IDictionary<string, JToken> resultdata = (JObject)jsonObject["data"];
                        JToken intendToken = resultdata["intend"];
                        // A data.intend of "2" gives intend 2. A missing field or non-numeric text
                        // throws and becomes INNER_ERROR with ERROR_CANNOT_DECODE_JSON.
                        intend = int.Parse(intendToken.ToString());

                        NormalError normalError = JsonConvert.DeserializeObject<NormalError>(result);
                        callback(status, intend, normalError);
                    }
                    else
                    {
                        // data must be a JSON array to fill List<SelectData>; any other shape
                        // makes deserialization throw into the generic catch.
                        RetSelect retdata = JsonConvert.DeserializeObject<RetSelect>(result);

                        callback(status, intend, retdata);
                    }
                }
                catch (WelnetorException ex)
                {
                    logHelper.Error(this.GetType(), "", ex);
                    // A WelnetorException reports its own Status and Intend instead of the
                    // INNER_ERROR pair used for other exceptions.
                    callback(ex.Status, ex.Intend, ex.Message);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    logHelper.Error(this.GetType(), "", ex);
                    callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, ex);
                }
            });
            // SendAsync returns immediately; the callback fires later on the delegate's worker
            // thread.
            handler.BeginInvoke(null, null);
        }
    }

    public class RetSelect : ReceiveBase
    {
        List<SelectData> data_cp;

        public List<SelectData> data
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

    /// <summary>
    /// Same fields as RaceAns except beatnum, all held as strings.
    /// </summary>
    public class SelectData
    {
        // uid
        string uid_cp;
        // 姓名
        string name_cp;
        // 头像
        string avator_cp;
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
