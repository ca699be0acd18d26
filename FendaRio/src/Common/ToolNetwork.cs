/*
 * Checks whether a host is reachable by sending one ICMP echo, and returns the round-trip time in
 * milliseconds or -1.
 */
using FendaRio.Common;
using System;

namespace FendaRio.Common
{
    class ToolNetwork
    {
        /// <summary>
        /// 检测网络
        /// </summary>
        /// <param name="url">网站地址，可以为域名或ip</param>
        /// <returns>网络状态</returns>
        public static long CheckNetworkReachable(string url)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                {
                    // Waits up to 1000 ms. A timeout or any other non-Success status returns -1,
                    // while failures such as an unresolvable host throw, are logged below, and
                    // also give -1.
                    System.Net.NetworkInformation.PingReply reply = p.Send(url ,1000);
                    if (reply.Status== System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return reply.RoundtripTime;
                    }
                    return -1;
                }
            }
            catch (Exception ex)
            {
                logHelper.Error(typeof(Tool), ex);
            }
            return -1;
        }
    }
}
