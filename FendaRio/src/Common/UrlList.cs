/*
 * Builds H5 question page URLs by putting a renderpage query after the configured server address
 * and appending the user's common URL parameters. For example, key "abc" gives the server URL
 * followed by "/wisepc/url/page?renderpage=question-preview&key=abc&" and then those parameters.
 * Values are joined as plain text.
 */
namespace FendaRio.Common
{
    /// <summary>
    /// H5题目页面地址：预览、全班结果、单个学生结果
    /// </summary>
    public class UrlList
    {
        private static string GetPage(string param)
        {
            return App.gIniConfig.sys.url + "/wisepc/url/page?" + param + "&" + App.publicUserData.strUrlNormalParam;
        }

        public static string GetH5Preview(string key)
        {
            return GetPage("renderpage=question-preview&key=" + key);
        }

        public static string GetH5Result(string publishid, double zoom)
        {
            return GetPage("renderpage=question-result&publishid=" + publishid + "&zoom=" + zoom);
        }

        public static string GetH5StudentResult(string publishid, string userid, double zoom)
        {
            return GetPage("renderpage=question-result&publishid=" + publishid + "&userid=" + userid + "&zoom=" + zoom);
        }
    }
}
