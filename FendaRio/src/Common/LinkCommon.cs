/*
 * Reports an address as reachable when ToolNetwork's network check returns a value that is not
 * negative.
 */
namespace FendaRio.Common
{
    public class LinkCommon
    {
        /// <summary>
        /// 能否ping通给定地址
        /// </summary>
        public static bool IsPingIP(string ip)
        {
            return ToolNetwork.CheckNetworkReachable(ip) >= 0;
        }
    }
}
