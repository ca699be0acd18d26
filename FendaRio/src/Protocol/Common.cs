/*
 * Turns objects into form or query strings by reflection and sends them with HttpWebRequest.
 * GetParamWithClass reads an object's public instance properties through GetDicProperties and
 * joins them as URL-encoded pairs. SetHttpWebRequest creates the request, and Post or Get set its
 * headers, send it, read the body and log both sides. Post and Get share one static Stopwatch for
 * the time they log. Neither throws: any failure is logged and becomes an empty string, which
 * callers have to check.
 */
using FendaRio.Common;
using System;
using System.Reflection;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Collections.Generic;

namespace FendaRio.Protocol
{
    public class Common
    {
        /// <summary>
        /// Shared by every Post and Get call; each call restarts it before sending and stops it
        /// once GetResponse returns.
        /// </summary>
        static Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Method names that callers pass as withFunc to Post and Get.
        /// </summary>
        public class FUNCTION
        {
            public const string POST = "POST";
            public const string GET = "GET";
        }
        /// <summary>
        /// 获取对象属性的名称、值及描述
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetProperties<T>(T t)
        {
            string tStr = string.Empty;
            // A null object gives an empty string rather than an exception.
            if (t == null)
            {
                return tStr;
            }
            System.Reflection.PropertyInfo[] properties = t.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (properties.Length <= 0)
            {
                return tStr;
            }
            foreach (System.Reflection.PropertyInfo item in properties)
            {
                string name = item.Name;
                object value = item.GetValue(t, null);
                // A property without a DescriptionAttribute has no description.
                string description = ((System.ComponentModel.DescriptionAttribute)System.Attribute.GetCustomAttribute(item, typeof(System.ComponentModel.DescriptionAttribute)))?.Description;
                // Value types, and types whose name begins with "String", are written as
                // name:value:description followed by a comma; e.g. Age = 3 with description
                // "years" gives "Age:3:years,", and no description leaves the last part empty.
                if (item.PropertyType.IsValueType || item.PropertyType.Name.StartsWith("String"))
                {
                    tStr += string.Format("{0}:{1}:{2},", name, value, description);
                }
                else
                {
                    GetProperties(value);
                }
            }
            return tStr;
        }
        /// <summary>
        /// 转换所有类属性值为字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetDicProperties<T>(T t)
        {
            Dictionary<string, object> dicProperties = null;
            // t must not be null, because GetType is called on it directly. An object with no
            // public instance properties returns null rather than an empty dictionary, and
            // GetParamWithClass checks for that.
            System.Reflection.PropertyInfo[] properties = t.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (properties.Length <= 0)
            {
                return null;
            }
            dicProperties = new Dictionary<string, object>();
            foreach (System.Reflection.PropertyInfo item in properties)
            {
                string name = item.Name;
                object value = item.GetValue(t, null);
                // Keys are property names and values are stored as read, so a null property stays
                // null here.
                dicProperties.Add(name, value);
            }
            return dicProperties;
        }
        /// <summary>
        /// 获取请求对象，false http true https
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static HttpWebRequest SetHttpWebRequest(string url)
        {
            HttpWebRequest request = null;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                // These ServicePointManager settings are process-wide, so once any https URL is
                // built they apply to all later connections in the process, not only to this
                // request.
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;//验证服务器证书回调
                request.ProtocolVersion = HttpVersion.Version11;
                // Only TLS 1.2 is allowed, so a server that offers no TLS 1.2 fails the handshake,
                // and Post or Get then return an empty string.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                request.KeepAlive = true;
                ServicePointManager.CheckCertificateRevocationList = true;
                ServicePointManager.DefaultConnectionLimit = 100;
                // With Expect100Continue off, the body is sent at once instead of waiting for a
                // 100 Continue reply first.
                ServicePointManager.Expect100Continue = false;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            return request;
        }
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when the platform's own checks found no error,
            // so a name mismatch, chain problem or revocation failure rejects the connection.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 根据传入的参数对象获取URL参数的格式： a=123&b=456
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static String GetParamWithClass<T>(T t)
        {
            StringBuilder builder = new StringBuilder();
            
            // Example: an object with a = 1 and b = "x y" gives "a=1&b=x+y".
            Dictionary<string, object> dicProperties = GetDicProperties(t);
            
            if (dicProperties != null)
            {
                foreach (KeyValuePair<string, object> item in dicProperties)
                {
                    // Values are URL-encoded, so '&' or '=' in a value stays in it; a null property
                    // is sent empty.
                    builder.Append(item.Key + "=" + WebUtility.UrlEncode(Convert.ToString(item.Value)) + "&");
                }
                // Every pair ends with '&', so the last character is dropped. The builder is never
                // empty here, because a non-null dictionary has at least one entry; a null
                // dictionary gives an empty string.
                int len = builder.Length - 1;
                if (builder[len] == '&') builder.Remove(len, 1);
            }
            return builder.ToString();
        }
		
        // HTTP POST服务
        /// <summary>
		/// HTTP POST方式请求数据
        /// </summary>
		/// <param name="request">请求对象</param>
		/// <param name="withFunc">请求方式</param>
		/// <param name="postData">POST的数据</param>
		/// <returns></returns>
        public static String Post(HttpWebRequest request, String withFunc, String postData)
        {
            String responseStr = string.Empty;
            try
            {
                // withFunc is used as given for the HTTP method, while the body is always labelled
                // as form-encoded.
                request.Method = withFunc;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Referer = null;
                request.AllowAutoRedirect = true;
                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                request.Accept = "*/*";
                // The 5000 ms timeout covers GetRequestStream and GetResponse; going over it ends
                // in the catch below.
                request.Timeout = 5000;
                responseStr = string.Empty;
                sw.Restart();
                byte[] postdatabyte = Encoding.UTF8.GetBytes(postData.ToString());
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(postdatabyte, 0, postdatabyte.Length);
                requestStream.Close();
                // Four hex characters of a new GUID tag this call, so its request and response log
                // lines can be matched.
                string posturlnum = System.Guid.NewGuid().ToString("N").Substring(0, 4);
                // The regex masks each token value, ignoring case, up to the next '&':
                // "a=1&token=abc&b=2" is logged as "a=1&token=***&b=2".
                logHelper.Debug(typeof(Common), "UUID:" + posturlnum + ",请求POST：" + request.Address + "?" + Regex.Replace(postData, "(?i)(token=)[^&]*", "$1***"));
                // HttpWebRequest throws on a non-success status code, so error responses are never
                // read here and also end as "".
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                sw.Stop();
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        responseStr = streamReader.ReadToEnd();
                        // The body goes through Tool.UnicodeToString before logging, and through
                        // Tool.FilterNoticeInfo only when it contains "Notice"; both can replace
                        // responseStr.
                        responseStr = Tool.UnicodeToString(responseStr);
                        logHelper.Debug(typeof(Common), "耗时:" + Convert.ToInt32(sw.Elapsed.TotalMilliseconds) + "ms，UUID:" + posturlnum + ",解析：" + responseStr);
                        if (responseStr.Contains("Notice"))
                        {
                            Tool.FilterNoticeInfo(ref responseStr);
                        }
                    }
                }
                return responseStr;
            }
            catch (Exception ex)
            {
                // Any exception from connecting, writing, timing out or reading is logged and
                // swallowed. The method then returns an empty string, the same value an empty
                // response body gives.
                logHelper.Error(typeof(Common), "网络异常", ex);
            }
            return "";
        }

        // HTTP GET服务
        /// <summary>
        /// HTTP GET方式请求数据
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <param name="withFunc">请求方式</param>
        /// <returns></returns>
        public static String Get(HttpWebRequest request, String withFunc)
        {
            String responseStr = string.Empty;
            try
            {
                // Uses the same headers and 5000 ms timeout as Post, but writes no body, so every
                // parameter must already be in the request URL.
                request.Method = withFunc;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Referer = null;
                request.AllowAutoRedirect = true;
                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                request.Accept = "*/*";
                request.Timeout = 5000;
                responseStr = string.Empty;
                sw.Restart();
                string getUrlNum = System.Guid.NewGuid().ToString("N").Substring(0, 4);
                logHelper.Debug(typeof(Common), "UUID:" + getUrlNum + ",请求GET：" + request.Address);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                sw.Stop();
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        responseStr = streamReader.ReadToEnd();
                        responseStr = Tool.UnicodeToString(responseStr);
                        logHelper.Debug(typeof(Common), "耗时:" + Convert.ToInt32(sw.Elapsed.TotalMilliseconds) + "ms，UUID:" + getUrlNum + ",解析：" + responseStr);
                        if (responseStr.Contains("Notice"))
                        {
                            Tool.FilterNoticeInfo(ref responseStr);
                        }
                    }
                }
                return responseStr;
            }
            catch (Exception ex)
            {
                // As in Post, a failure shows only as an empty return value.
                logHelper.Error(typeof(Common), "网络异常", ex);
                
            }
            return "";
        }
    }
}
