/*
 * Reports machine and system details as analytics events. Each method passes a callback that fills
 * the event's JObject with named properties taken directly from its arguments.
 */
using Newtonsoft.Json.Linq;

namespace FendaRio.ZhuGe.Module
{
    /// <summary>
    /// 设备信息统计，登录前上报，所以用设备标识
    /// </summary>
    public class ZGMachineInfo
    {
        public void EventMachineInfo(string cpu, string board, string ipv6, string disk, string memory)
        {
            ZhugeUtil.instance.trackEvent("设备信息", (ref JObject data) =>
            {
                // JObject.Add throws if the key is already present, so each property name may be
                // added only once per event.
                data.Add("CPU", cpu);
                data.Add("主板", board);
                data.Add("IPv6", ipv6);
                data.Add("硬盘", disk);
                data.Add("内存", memory);
            });
        }

        public void EventSystemInfo(string type, string name, string user)
        {
            ZhugeUtil.instance.trackEvent("系统信息", (ref JObject data) =>
            {
                data.Add("系统类型", type);
                data.Add("系统名称", name);
                data.Add("用户名", user);
            });
        }
    }
}
