// Small replacement for SetupDownLoader.exe, the update downloader that FendaRio's FindNewVersionView
// starts (a separate program these sources don't hold), not that program itself. Its one argument is
// the force flag ("1" forced, "0" not) followed by the update's url; it downloads the file at the url
// into its own folder and says where it put it. It installs nothing.
using System;
using System.IO;
using System.Net;

namespace SetupDownLoader
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || args[0].Length < 2 || (args[0][0] != '0' && args[0][0] != '1'))
            {
                Console.WriteLine("usage: SetupDownLoader.exe <0|1><url>");
                return 2;
            }
            string url = args[0].Substring(1), file;
            Console.WriteLine((args[0][0] == '1' ? "forced update: " : "update: ") + url);
            try
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(new Uri(url).LocalPath));
                using (WebClient client = new WebClient())
                    client.DownloadFile(url, file);
            }
            catch (Exception ex)
            {
                Console.WriteLine("download failed: " + ex.Message);
                return 1;
            }
            Console.WriteLine("saved to " + file);
            return 0;
        }
    }
}
