/*
 * Builds an HMAC-SHA1 signature in Base64, sends POST requests, and URL-encodes text one character
 * at a time. The three POST overloads send a token header with no body, a JSON body or a form
 * body. Each call blocks, reads the whole reply as UTF-8 and returns it as a string. The JSON and
 * form overloads return the body of an error status the same way as a success, so callers must
 * look at the text to tell them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace RecordLibrary
{
    class MyMethods
    {
        #region 生成签名 
        /// <summary>
        /// 生成签名 需要指定字符编码 默认UTF-8
        /// </summary>
        /// <param name="strText">待签名的内容</param>
        /// <param name="strKey">数字签名私钥</param>
        /// <returns></returns>
        public static string ToBase64hmac(string strText, string strKey)
        {
            //指定加密方式为HMACSHA1
            HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(strKey));

            // HMAC-SHA1 yields 20 bytes, so the result is always 28 Base64 characters ending in
            // one '='.
            byte[] bytes = hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(strText));

            //生成签名字符串
            return Convert.ToBase64String(bytes);
        }
        #endregion

        #region http请求返回String
        public static string HttpPostData(string url, string token)
        {
            //1.创建HttpWebRequest 
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            //设置告诉服务端要返回的类型
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // Unlike the other overloads, this one puts the token in Authorization and sends no
            // body. A failure status is not caught here, so GetResponse throws WebException to the
            // caller.
            httpWebRequest.Headers.Add("Authorization", token);
            //2.发送请求
            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            //3.获取响应的内容
            System.IO.Stream stream = httpWebResponse.GetResponseStream();
            System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8"));
            string Output = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();
            return Output;
        }

        public static string HttpPostData(string url, string token, string json)
        {
            //1.创建HttpWebRequest 
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            //设置告诉服务端要返回的类型
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Headers.Add("token", token);

            // Encoding.ASCII turns every non-ASCII character into '?', so only ASCII JSON arrives
            // unchanged.
            byte[] bys = Encoding.ASCII.GetBytes(json);
            using (Stream reqStream = httpWebRequest.GetRequestStream())
            {
                reqStream.Write(bys, 0, bys.Length);
            }

            //2.发送请求
            HttpWebResponse httpWebResponse = null;
            try
            {
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // Without a response (a dropped connection, a timeout) there is no body to read, so
                // the error goes on to the caller.
                if (ex.Response == null) throw;
                // An HTTP error status still carries a body, so that body is read and returned
                // like a normal reply.
                httpWebResponse = (HttpWebResponse)ex.Response;
            }

            //3.获取响应的内容
            System.IO.Stream stream = httpWebResponse.GetResponseStream();
            System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8"));
            string Output = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();
            return Output;
        }


        public static string HttpPostData(string url, string token, Dictionary<string, string> parameters)
        {
            //1.创建HttpWebRequest  
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            //设置告诉服务端要返回的类型 
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.Headers.Add("token", token);

            //格式化提交的参数
            if (parameters != null && parameters.Count > 0)
            {
                StringBuilder buffer = new StringBuilder();
                int i = 0;
                foreach (string key in parameters.Keys)
                {
                    // i only records that the first pair has been written, so it stops at 1. Keys
                    // and values are appended without URL encoding; for example {a: 1, b: 2}
                    // becomes a=1&b=2.
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, parameters[key]);
                        i++;
                    }
                }
                byte[] data = Encoding.ASCII.GetBytes(buffer.ToString());
                using (Stream reqStream = httpWebRequest.GetRequestStream())
                {
                    reqStream.Write(data, 0, data.Length);
                }
            }

            //2.发送请求
            HttpWebResponse httpWebResponse = null;
            try {
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            }
                catch(WebException ex)
            {
                if (ex.Response == null) throw;
                httpWebResponse = (HttpWebResponse)ex.Response;
            }

            //3.获取响应的内容
            System.IO.Stream stream = httpWebResponse.GetResponseStream();
            System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8"));
            string Output = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();
            return Output;
        }
        #endregion

        public static string UrlEncode(string str, Encoding encoding)
        {
            StringBuilder builder = new StringBuilder();

            foreach (char c in str)
            {
                // Probes with the default UTF-8 HttpUtility.UrlEncode. Characters that stay one
                // character long are appended as they are: letters, digits, marks such as '-' and
                // '*', and also a space, because it becomes '+', which is also one character.
                if (System.Web.HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    // Other characters are encoded in the given encoding and uppercased, so with
                    // UTF-8, 'é' becomes %C3%A9 and '/' becomes %2F.
                    builder.Append(System.Web.HttpUtility.UrlEncode(c.ToString(), encoding).ToUpper());
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
