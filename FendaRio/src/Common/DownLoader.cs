/*
 * Downloads a URL to a local file synchronously with WebClient. run only forwards to runSync, and
 * any download error propagates to the caller.
 */
using System.Net;

namespace FendaRio.Common
{
    /// <summary>
    /// 下载文件到本地，失败时抛出异常
    /// </summary>
    public class DownLoader
    {
        public static void run(string url, string path)
        {
            runSync(url, path);
        }

        public static void runSync(string url, string path)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, path);
            }
        }
    }
}
