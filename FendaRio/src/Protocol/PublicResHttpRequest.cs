using System;
using System.Net;
using System.Text;

namespace FendaRio.Protocol
{
    /// <summary>
    /// Requests to the public resource interfaces (/comm/...), such as the update check. Like
    /// HttpRequest, but with its own root and shared parameters, which carry the common API version
    /// and no session.
    /// </summary>
    public class PublicResHttpRequest
    {
        static HttpWebRequest request = null;
        private static string _NormalParam = "";//URL公共参数
        private static string _RootUrl = "";//接口根目录

        public static void Init(string url, string v, string os, string driverCode)
        {
            _NormalParam = "v=" + v + "&os=" + os + "&driverCode=" + driverCode;
            _RootUrl = url;
        }

        public static String PostUrl<T>(String interfacePath, T classParam)
        {
            request = Common.SetHttpWebRequest(_RootUrl + interfacePath);
            StringBuilder urlParam = new StringBuilder(_NormalParam);
            String postData = Common.GetParamWithClass<T>(classParam);
            if (!string.IsNullOrEmpty(postData))
            {
                urlParam.Append("&");
                urlParam.Append(postData);
            }
            string result = Common.Post(request, Common.FUNCTION.POST, urlParam.ToString());
            if (result == "")
            {
                throw new WelnetorException(ErrorCode.INNER_ERROR, ErrorCode.ERROR_CANNOT_CONNECT_NETWORK, "网络异常，请检查网络设置");
            }
            return result;
        }
    }
}
