/*
 * Checks the host system for prerequisites and offers download links for them. GetDotNetVersion
 * compares the OS version and reads two registry keys under HKEY_LOCAL_MACHINE through the 32-bit
 * view, turning the framework's release number into a version label. PackagesWindow uses the OS
 * comparison and the OS bitness to choose which links to show and where they lead, and hands a
 * clicked link to the system to open.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;

namespace FendaRio.views
{
    public class GetDotNetVersion
    {
        /// <summary>
        /// Returns the sign of comparing the running OS version with 6.1.7601. The window treats a
        /// negative result as needing the SP1 download.
        /// </summary>
        public static int IsWin7WithSP1()
        {
            var ver = Environment.OSVersion.Version;
            Version sp1 = new Version(6, 1, 7601);
            return ver.CompareTo(sp1);  // 等於 0 就是有安裝 SP1, 小於 0 就是沒安裝 SP1
        }
        /// <summary>
        /// 檢查是否有安裝 VC 2015
        /// </summary>
        /// <returns>
        /// 版本描述, 未找到時為空字串
        /// </returns>
        public static string GetVC2015()
        {
            // On a 64-bit OS the x64 runtime entry under WOW6432Node is read instead of the x86
            // one; both are opened through the 32-bit registry view.
            string registrySubKey = "SOFTWARE\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x86";
            if (Environment.Is64BitOperatingSystem == true)
                registrySubKey = "SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\x64";

            // OpenSubKey returns null when the key is absent, and that case falls through to the
            // empty result. The using block disposes the key on either path.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(registrySubKey))
            {
                if (baseKey != null)
                {
                    if (baseKey.GetValue("Version") != null)
                    {
                        // The runtime's version text, for example "v14.0.24215.01".
                        return baseKey.GetValue("Version").ToString();
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// .NET 4.5+ 为 In-place update，检查是否安装了 dotnet4.5
        /// </summary>
        /// <returns>
        /// 版本描述, 未找到时为空字符串
        /// </returns>
        public static string Get45PlusFromRegistry()
        {
            // A missing key or Release value gives the empty result. Otherwise Release is cast to
            // int and mapped to a label.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (baseKey != null)
                {
                    if (baseKey.GetValue("Release") != null)
                    {
                        return CheckFor45PlusVersion((int)baseKey.GetValue("Release"));
                    }
                }
                return "";
            }
        }

        private static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds run from highest to lowest and the first one reached wins, so a number
            // between two thresholds maps to the lower version: 461900 passes 461808 and returns
            // "4.7.2". Anything below 378389 gets the not-detected text.
            if (releaseKey >= 528040)
                return "4.8 or later";
            if (releaseKey >= 461808)
                return "4.7.2";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            return "No 4.5 or later version detected";
        }
    }

    /// <summary>
    /// Interaction logic for PackagesWindow.xaml
    /// </summary>
    public partial class PackagesWindow : Window
    {
        public PackagesWindow()
        {
            InitializeComponent();

            var sp1Comparison = GetDotNetVersion.IsWin7WithSP1();

            // The SP1 link is shown only below SP1; its installer and the VC runtime's follow the OS bitness.
            if(Environment.Is64BitOperatingSystem)
            {
                if (sp1Comparison<0)
                {
                    sp1.NavigateUri = new Uri("https://download.microsoft.com/download/0/A/F/0AFB5316-3062-494A-AB78-7FB0D4461357/windows6.1-KB976932-X64.exe");
                    sp1TextBlock.Visibility = Visibility.Visible;
                }
                cpp2015.NavigateUri = new Uri("https://download.microsoft.com/download/9/3/F/93FCF1E7-E6A4-478B-96E7-D4B285925B00/vc_redist.x64.exe");
            }
            else
            {
                if (sp1Comparison < 0)
                {
                    sp1.NavigateUri = new Uri("https://download.microsoft.com/download/0/A/F/0AFB5316-3062-494A-AB78-7FB0D4461357/windows6.1-KB976932-X86.exe");
                    sp1TextBlock.Visibility = Visibility.Visible;
                }
                cpp2015.NavigateUri = new Uri("https://download.microsoft.com/download/9/3/F/93FCF1E7-E6A4-478B-96E7-D4B285925B00/vc_redist.x86.exe");

            }
        }

        private void sp1_Click(object sender, RoutedEventArgs e)
        {
            // The clicked Hyperlink's absolute URI is passed to Process.Start as the item to
            // start. sender must be a Hyperlink with NavigateUri set.
            Hyperlink link = sender as Hyperlink;
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link.NavigateUri.AbsoluteUri));
        }
    }
}
