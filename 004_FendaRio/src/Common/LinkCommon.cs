using System.Net.NetworkInformation;

namespace FendaRio.Common
{
    public class LinkCommon
    {
        /// <summary>
        /// 能否ping通给定地址
        /// </summary>
        public static bool IsPingIP(string ip)
        {
            try
            {
                using (Ping ping = new Ping())
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}
