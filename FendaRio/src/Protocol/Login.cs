/*
 * Posts a username and password to a login endpoint and turns the JSON reply into either a
 * NormalError or a RetLogin. SendAsync and Send both post this object through HttpRequest.PostUrl
 * and read the top-level status. Status 1 yields data.intend as an integer and a NormalError. Any
 * other status yields a RetLogin whose token and uid go to HttpRequest.SetTokenUID. SendAsync runs
 * on a BeginInvoke delegate and reports through a callback, while Send returns the result
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using FendaRio.Common;

namespace FendaRio.Protocol
{
    public class Login : RequestBase
    {
        private string m_username;
        private string m_password;


        public string username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        public Login(string uname,string strPswd)
        {
            username = uname;
            password = strPswd;
        }

        /// <summary>
        /// Returns at once and sends nothing when callback is null. Otherwise the request, parsing
        /// and callback all run inside the delegate started by BeginInvoke, so the callback fires
        /// on that delegate's thread, not the caller's.
        /// </summary>
        public void SendAsync(RespondCallbackHandler callback)
        {
            if (callback != null)
            {
                DelegatePost asyncHandler = new DelegatePost(delegate
              {
                  try
                  {

                      // Uses the /wisepc path, while Send defaults to /wise/login/login.
                      string request_result = HttpRequest.PostUrl<Login>("/wisepc/login/login", this);

                      JObject jobs_result = JObject.Parse(request_result);
                      // A reply that isn't JSON or has no status throws here and ends in the
                      // general catch.
                      int _status = (int)jobs_result.SelectToken("status");
                      int intend = 0;
                      // For {"status":1,"data":{"intend":"5"}}, intend becomes 5 and the callback
                      // gets (1, 5, NormalError); every other status leaves intend at 0.
                      if (_status == 1)
                      {
                          IDictionary<string, JToken> data = (JObject)jobs_result["data"];
                          JToken intend_jt = data["intend"];
                          intend = int.Parse(intend_jt.ToString());
                          var error = JsonConvert.DeserializeObject<NormalError>(request_result);
                          callback(_status, intend, error);
                      }
                      else
                      {
                          RetLogin ret_result = JsonConvert.DeserializeObject<RetLogin>(request_result);
                          // Only this branch hands token and uid to HttpRequest; a missing data
                          // object throws here and reaches the general catch.
                          HttpRequest.SetTokenUID(ret_result.data.token, ret_result.data.uid);
                          callback(_status, intend, ret_result);
                      }
                  }
                  catch (WelnetorException ee)
                  {
                      logHelper.Error(this.GetType(), "", ee);
                      // A WelnetorException passes its own status and intend on, plus only its
                      // message string, not the exception object.
                      callback(ee.Status, ee.Intend, ee.Message);
                  }
                  catch (Exception e)
                  {
                      Console.WriteLine(e.Message);
                      logHelper.Error(this.GetType(), "", e);
                      // Any other failure reports the INNER_ERROR and ERROR_CANNOT_DECODE_JSON
                      // pair with the exception object as payload.
                      callback(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_DECODE_JSON, e);
                  }
              });
                asyncHandler.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Blocking form of the same exchange, with status and intend returned through out
        /// parameters. Nothing is caught, so network and parse exceptions reach the caller.
        /// </summary>
        public object Send(out int status, out int intend, string url = "/wise/login/login")
        {
            // Assigned first so that every status other than 1 returns intend as 0.
            intend = 0;
            string request_result = HttpRequest.PostUrl<Login>(url, this);

            JObject jobs_result = JObject.Parse(request_result);
            status = (int)jobs_result.SelectToken("status");
            if (status == 1)
            {
                IDictionary<string, JToken> data = (JObject)jobs_result["data"];
                JToken intend_jt = data["intend"];
                intend = int.Parse(intend_jt.ToString());
                return JsonConvert.DeserializeObject<NormalError>(request_result);
            }
            
            RetLogin ret_result = JsonConvert.DeserializeObject<RetLogin>(request_result);
            HttpRequest.SetTokenUID(ret_result.data.token, ret_result.data.uid);
            return ret_result;
        }
    }



    public class RetLogin : ReceiveBase
    {
       
        private Data m_data;

        public Data data
        {
            get { return m_data; }
            set { m_data = value; }
        }

    }

    public class Data
    {
        private string m_token;
        private string m_uid;

        public string token
        {
            get { return m_token; }
            set { m_token = value; }
        }

        public string uid
        {
            get { return m_uid; }
            set { m_uid = value; }
        }


    }

}
