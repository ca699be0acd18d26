/*
 * Sends analytics events as JSON over a synchronous HTTP POST with Basic authorization. init must
 * run before any event so that the encoded credentials and the session id are set, and SetUID
 * supplies the $cuid sent with later events. Each trackEvent builds a payload holding the app key,
 * the platform, a pr object and a usr object, then hands the text to sendEvent. The pr object
 * carries time, event name, user id, session id, version and OS, and the usr object carries a
 * device id.
 */
using Newtonsoft.Json.Linq;
using FendaRio.Common;
using FendaRio.Properties;
using FendaRio.Protocol;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace FendaRio.ZhuGe
{
    public sealed class ZhugeUtil
    {
        public delegate void Callback(ref JObject data);

        static string ZHUGE_KEY = "YOUR_ZHUGE_APP_KEY";
        static string ZHUGE_SECRET_KEY = "YOUR_ZHUGE_SECRET_KEY";
        static readonly ZhugeUtil mInstance;
        string encoded = "";
        /// <summary>
        /// The session id is the millisecond timestamp of the first init and is kept across later
        /// init calls.
        /// </summary>
        ulong ZHUGE_SID = 0;
        string m_uid = "";

        string ZHUGE_ADDRESS = "https://analytics.example/open/v2/event_statis_srv/upload_event";

        static HttpWebRequest request = null;
        static ZhugeUtil() => mInstance = new ZhugeUtil();
        private ZhugeUtil()
        {
  
        }

        public static ZhugeUtil instance { get { return mInstance; } }

        public void SetUID(String uid)
        {
            m_uid = uid;
        }

        public void init()
        {
            // Standard HTTP Basic credentials: the base64 of key, colon and secret, taken as
            // ISO-8859-1 bytes.
            encoded = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(ZHUGE_KEY + ":" + ZHUGE_SECRET_KEY));
            if (ZHUGE_SID == 0)
            {
                ZHUGE_SID = FendaRio.Common.Tool.GetMilliSecondTimeStamp();
            }            
        }

        public void trackEvent(string eventName)
        {
            // Three arguments bind to the key/value overload of postEvent, so this form sends pl
            // "js" and the token-based device id rather than taking the callback path.
            postEvent(eventName, null,null);
        }

        public void trackEvent(string eventName, Callback cb)
        {
            postEvent(eventName, cb);
        }

        void postEvent(string eventName ,Callback cb)
        {
            JObject json = new JObject();
            JObject jobj_pr = new JObject();
            JObject jobj_usr = new JObject();

            json.Add("ak", ZHUGE_KEY);
            json.Add("dt", "evt");
            json.Add("pl", "ios");
            json.Add("debug", 0);
            jobj_pr.Add("$ct", FendaRio.Common.Tool.GetMilliSecondTimeStamp());
            jobj_pr.Add("$eid", eventName);
            jobj_pr.Add("$cuid", m_uid);
            jobj_pr.Add("$sid", ZHUGE_SID);
            jobj_pr.Add("$vn", Settings.Default.CurrentVersion);
            jobj_pr.Add("$os", "windows");
            jobj_usr.Add("did", App.publicUserData.deviceToken);
            
            // The callback gets the pr object by ref after the standard fields are set. It may add
            // fields, and any object it assigns replaces pr in the payload.
            if(cb != null)
            {
                cb(ref jobj_pr);
            }            

            json.Add("pr", jobj_pr);
            json.Add("usr", jobj_usr);

            string eventData = json.ToString();
            sendEvent(eventData);
        }

        public void trackEvent(string eventName, string[] key, string[] value)
        {
            postEvent(eventName, key, value);
        }

        void postEvent(string eventName, string[] key, string[] value)
        {
            JObject json = new JObject();
            JObject jobj_pr = new JObject();
            JObject jobj_usr = new JObject();

            json.Add("ak", ZHUGE_KEY);
            json.Add("dt", "evt");
            json.Add("pl", "js");
            json.Add("debug", 0);
            jobj_pr.Add("$ct", FendaRio.Common.Tool.GetMilliSecondTimeStamp());
            jobj_pr.Add("$eid", eventName);
            jobj_pr.Add("$cuid", m_uid);
            jobj_pr.Add("$sid", ZHUGE_SID);
            jobj_pr.Add("$vn", Settings.Default.CurrentVersion);
            jobj_pr.Add("$os", "windows");
            // Substring(0, 25) throws ArgumentOutOfRangeException for a token shorter than 25
            // characters. This runs before sendEvent's try, so the exception reaches the caller.
            jobj_usr.Add("did", HttpRequest._Token.Substring(0, 25));

            if (key != null && value != null)
            {
                // Pairs are added by index up to key.Length, so value must be at least as long as
                // key. A duplicate name, including one of the $ fields above, makes JObject.Add
                // throw.
                for (int i = 0; i < key.Length; i++)
                {
                    jobj_pr.Add(key[i], value[i]);
                }
            }

            json.Add("pr", jobj_pr);
            json.Add("usr", jobj_usr);

            string eventData = json.ToString();
            sendEvent(eventData);
        }

        void sendEvent(string eventData)
        {
            try
            {
                String result = string.Empty;
                request = Protocol.Common.SetHttpWebRequest(ZHUGE_ADDRESS);
                request.Method = "POST";
                request.Headers.Add("Authorization", "Basic " + encoded);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Referer = null;
                request.AllowAutoRedirect = true;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                request.Accept = "*/*";
                // The calling thread blocks for the whole request, and Timeout limits
                // GetRequestStream and GetResponse to 5000 ms each.
                request.Timeout = 5000;

                byte[] buffer = Encoding.UTF8.GetBytes(eventData);
                using (Stream newStream = request.GetRequestStream())
                {
                    newStream.Write(buffer, 0, buffer.Length);
                }

                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                using (Stream stream = webResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        result = streamReader.ReadToEnd();
                        result = Tool.UnicodeToString(result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network failures, and non-success HTTP statuses that GetResponse raises as
                // WebException, are logged here and not rethrown.
                logHelper.Error(typeof(ZhugeUtil), "网络异常，诸葛上报失败", ex); ;
            }
        }

    }
}
