/*
 * Fetches the current user's profile from /wisepc/user/getuserinfo. SendAsync runs the post on a
 * BeginInvoke delegate. A status of 1 yields data.intend and a NormalError, and any other status
 * yields a RetUserInfo wrapping UserInfoData. Send is a blocking variant that skips the status
 * check and returns null on any exception.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Declares no fields of its own, so the posted object carries only what RequestBase provides.
    /// </summary>
    public class UserInfo : RequestBase
    {
        public UserInfo()
        {
        }

        /// <summary>
        /// Nothing is sent when callback is null. Otherwise the callback runs on the BeginInvoke
        /// delegate's thread.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost asyncHandler = new DelegatePost(delegate
                {
                    try
                    {
                        string request_result = HttpRequest.PostUrl<UserInfo>("/wisepc/user/getuserinfo", this);
                        Newtonsoft.Json.Linq.JObject jobs_result = Newtonsoft.Json.Linq.JObject.Parse(request_result);
                        int _status = (int)jobs_result.SelectToken("status");
                        int intend = 0;
                        // Status 1 parses data.intend to an integer. A missing or non-numeric
                        // value throws and ends in the catch below.
                        if (_status == 1)
                        {
                            IDictionary<string, Newtonsoft.Json.Linq.JToken> data = (Newtonsoft.Json.Linq.JObject)jobs_result["data"];
                            Newtonsoft.Json.Linq.JToken intend_jt = data["intend"];
                            intend = int.Parse(intend_jt.ToString());
                            var error = JsonConvert.DeserializeObject<NormalError>(request_result);
                            callback(_status, intend, error);
                        }
                        else
                        {
                            RetUserInfo ret_result = JsonConvert.DeserializeObject<RetUserInfo>(request_result);
                            callback(_status, intend, ret_result);
                        }

                    }

                    catch (Exception e)
                    {
                        // Every failure here, whether HTTP, JSON or intend parsing, is reported as
                        // INNER_ERROR twice with the exception attached.
                        Console.WriteLine(e.Message);
                        logHelper.Error(this.GetType(), "", e);
                        callback(ErrorCode.INNER_ERROR, ErrorCode.INNER_ERROR, e);
                    }

                });
                asyncHandler.BeginInvoke(null, null);
            }

        }

        /// <summary>
        /// Exceptions are logged and turned into a null return, so callers must check for null
        /// before reading data. A status-1 reply is still deserialized as RetUserInfo.
        /// </summary>
        public RetUserInfo Send()
        {
            try
            {
                string request_result = HttpRequest.PostUrl<UserInfo>("/wisepc/user/getuserinfo", this);
                return JsonConvert.DeserializeObject<RetUserInfo>(request_result);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                logHelper.Error(this.GetType(), "", e);
                return null;
            }
        }
    }

    public class RetUserInfo : ReceiveBase
    {
        private UserInfoData m_data;

        public UserInfoData data
        {
            get { return m_data; }
            set { m_data = value; }
        }
    }

    /// <summary>
    /// All profile values are strings, including counts such as flowerNum and creditNum and flags
    /// such as hasPcLock, so callers parse them as needed.
    /// </summary>
    public class UserInfoData
    {
        private string m_school_id;
        private string m_uid;
        private string m_userAccount;
        private string m_realName;
        private string m_portraitUrl;
        private string m_schoolPeriod;
        private string m_school;
        private string m_phone;
        private string m_email;
        private string m_flowerNum;
        private string m_creditNum;
        private string m_hasPaperPenclass;
        private string m_hasPcLock;

        public string school_id
        {
            get { return m_school_id; }
            set { m_school_id = value; }
        }

        public string uid
        {
            get { return m_uid; }
            set { m_uid = value; }
        }

        public string userAccount
        {
            get { return m_userAccount; }
            set { m_userAccount = value; }
        }

        public string realName
        {
            get { return m_realName; }
            set { m_realName = value; }
        }

        public string portraitUrl
        {
            get { return m_portraitUrl; }
            set { m_portraitUrl = value; }
        }

        public string schoolPeriod
        {
            get { return m_schoolPeriod; }
            set { m_schoolPeriod = value; }
        }

        public string school
        {
            get { return m_school; }
            set { m_school = value; }
        }

        public string phone
        {
            get { return m_phone; }
            set { m_phone = value; }
        }

        public string email
        {
            get { return m_email; }
            set { m_email = value; }
        }

        public string flowerNum
        {
            get { return m_flowerNum; }
            set { m_flowerNum = value; }
        }

        public string creditNum
        {
            get { return m_creditNum; }
            set { m_creditNum = value; }
        }

        public string hasPaperPenclass
        {
            get { return m_hasPaperPenclass; }
            set { m_hasPaperPenclass = value; }
        }

        public string hasPcLock
        {
            get { return m_hasPcLock; }
            set { m_hasPcLock = value; }
        }


    }

}
