/*
 * Keeps the shared request parameters and the root URL in static fields and wraps Common's Post
 * and Get for the request classes. Init has to run first; SetTokenUID later appends the token and
 * uid. PostUrl sends the common parameters plus an object's properties to the root URL plus a
 * path, while the Raw methods and GetUrl take a full URL. Each send method turns Common's
 * empty-string result into a WelnetorException.
 */
using System;
using FendaRio.Common;
using FendaRio.Model;
using FendaRio.Model.RequestApi;
using FendaRio.Model.RespondApi;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FendaRio.Protocol
{
    public class HttpRequest
    {
        public static String _Token { get; set; }//保存Token
        public static String _QRToken { get; set; }//保存QRToken
        /// <summary>
        /// One field per thread, so a request running on another thread can't overwrite it between
        /// its assignment and its use.
        /// </summary>
        [ThreadStatic]
        static HttpWebRequest request = null;
        private static string _NormalParam = "";//URL公共参数
        private static string _RootUrl = "";//接口根目录
        //外部调用加载公共参数
        public static void Init(string url, string v, string os, string driverCode, string deviceToken = "", string driverType = "", string client = "wisetea", string osv = "")
        {

            // Values are joined as given, without URL encoding; e.g. Init(root, "1.0", "win",
            // "D1") gives "v=1.0&os=win&driverCode=D1", and the default client then adds
            // "&client=wisetea".
            _NormalParam = "v=" + v + "&os=" + os + "&driverCode=" + driverCode;

            if (deviceToken != "")
                _NormalParam += "&deviceToken=" + deviceToken;


            if (driverType != "")
                _NormalParam += "&driverType=" + driverType;

            if (client != "")
                _NormalParam += "&client=" + client;

            if (osv != "")
                _NormalParam += "&osv=" + osv;


            _RootUrl = url;
        }
        //外部调用加载扫码Token
        public static void SetQRToken(string qrtoken)
        {
            _QRToken = qrtoken;
        }

        //外部调用加载认证Token
        public static Boolean SetTokenUID(string token, string UID)
        {
            _Token = token;


            // Token and uid are appended only once: if the string already contains "token", it
            // stays unchanged and false is returned, though _Token above is still updated.
            if (!_NormalParam.Contains("token"))
            {
                _NormalParam += "&token=" + token + "&uid=" + UID;
                // Copies the parameter string, token included, to App.publicUserData.
                App.publicUserData.strUrlNormalParam = _NormalParam;
                return true;
            } return false;
        }

        /*HttpRequest RPC*/
        // POST服务 请求对象之前必须是带有空URL的对象
        // interfacePath URL接口路径
        public static String PostUrl<T>(String interfacePath, T classParam)
        {
            request = Common.SetHttpWebRequest(_RootUrl + interfacePath);
            // Example: common parameters "v=1&os=win" and an object with a = 2 give the body
            // "v=1&os=win&a=2"; an object without properties sends only the common parameters.
            StringBuilder urlParam = new StringBuilder(_NormalParam);
            String postData = Common.GetParamWithClass<T>(classParam);
            if (!string.IsNullOrEmpty(postData))
            {
                urlParam.Append("&");
                urlParam.Append(postData);
            }
            string result = Common.Post(request, FendaRio.Protocol.Common.FUNCTION.POST, urlParam.ToString());
            if (result == "")
            {
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_CONNECT_NETWORK, "网络异常，请检查网络设置");
            }
            return result;
        }

        public static String PostRawUrl(String interfacePath, string postData)
        {
            // interfacePath is the full URL here, and postData is sent as given, without _RootUrl
            // or the common parameters.
            request = Common.SetHttpWebRequest(interfacePath);
            string result = Common.Post(request, FendaRio.Protocol.Common.FUNCTION.POST, postData.ToString());
            if (result == "")
            {
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_CONNECT_NETWORK, "网络异常，请检查网络设置");
            }
            return result;
        }
        //GET服务 请求对象之前必须是带有空URL的对象
        // interfacePath URL接口路径
        public static String GetUrl<T>(String interfacePath, T classParam)
        {
            // Unlike PostUrl, the path is used as the full URL, and only the object's properties
            // form the query, without the common parameters; an object with no properties leaves a
            // trailing "?".
            string url = interfacePath + "?" + Common.GetParamWithClass<T>(classParam);
            request = Common.SetHttpWebRequest(url);
            string result = Common.Get(request, FendaRio.Protocol.Common.FUNCTION.GET);
            if (result == "")
            {
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_CONNECT_NETWORK, "网络异常，请检查网络设置");
            }
            return result;
        }

        public static String GetRawUrl(String interfacePath)
        {
            request = Common.SetHttpWebRequest(interfacePath);
            string result = Common.Get(request, FendaRio.Protocol.Common.FUNCTION.GET);
            if (result == "")
            {
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_CONNECT_NETWORK, "网络异常，请检查网络设置");
            }
            return result;
        }
    }
}
