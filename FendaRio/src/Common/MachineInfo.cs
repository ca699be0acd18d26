/*
 * Collects identifying details of the local machine. Processor, board, disk, memory, system type
 * and OS name come from WMI queries. The user name, the host's first IPv6 address and the MAC
 * address of the first active non-loopback adapter come from .NET APIs. All WMI lookups go through
 * one helper that returns "unknown" on any failure and logs a warning; the DNS and adapter lookups
 * return "unknown" only when nothing matches.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace FendaRio.Common
{
    /// <summary>
    /// 本机硬件和系统信息，取不到时返回"unknown"
    /// </summary>
    public class MachineInfo
    {
        /// <summary>
        /// Only the first returned object is read. An empty result returns "unknown". A null
        /// property value makes ToString throw, which the catch turns into "unknown".
        /// </summary>
        private static string Query(string wmiClass, string property)
        {
            try
            {
                // The class and property names are spliced directly into the WQL text, so they
                // must be valid WQL identifiers.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject mo in searcher.Get())
                        return mo[property].ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                logHelper.Warn(typeof(MachineInfo), wmiClass + "." + property, ex);
            }
            return "unknown";
        }

        public static string GetCpuID()
        {
            return Query("Win32_Processor", "ProcessorId");
        }

        public static string GetMotherBoardID()
        {
            return Query("Win32_BaseBoard", "SerialNumber");
        }

        public static string GetDiskID()
        {
            return Query("Win32_DiskDrive", "Model");
        }

        public static string GetTotalPhysicalMemory()
        {
            return Query("Win32_ComputerSystem", "TotalPhysicalMemory");
        }

        public static string GetSystemType()
        {
            return Query("Win32_ComputerSystem", "SystemType");
        }

        public static string GetSystemName()
        {
            return Query("Win32_OperatingSystem", "Caption");
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        public static string GetClientLocalIPv6Address()
        {
            // The DNS lookup is not wrapped in a try, so resolution errors reach the caller
            // instead of becoming "unknown".
            IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6);
            return ip == null ? "unknown" : ip.ToString();
        }

        /// <summary>
        /// 第一块在用网卡的地址
        /// </summary>
        public static string GetMacAddressByNetworkInformation()
        {
            // The adapter order from GetAllNetworkInterfaces decides which one is chosen.
            // PhysicalAddress.ToString gives hex digits without separators.
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return adapter == null ? "unknown" : adapter.GetPhysicalAddress().ToString();
        }
    }
}
