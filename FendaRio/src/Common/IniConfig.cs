/*
 * Reads an INI file into a flat map of "section.name" strings, then copies six known settings into
 * an IniItems object that has nested sys, robot and cloud groups. A missing file or a missing
 * entry leaves an empty string or zero. Unknown entries are read and then ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FendaRio.Common
{
    /// <summary>
    /// 读取ini配置文件
    /// </summary>
    public class IniConfig
    {
        private readonly string path;

        public IniConfig(string path)
        {
            this.path = path;
        }

        public IniItems GetItems()
        {
            // Case-insensitive matching lets "[SYS]" with "URL=" still be found as "sys.url".
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(path))
            {
                // Entries that appear before any section header get a key with a leading dot, such
                // as ".url", so none of the known settings match them.
                string section = "";
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        section = line.Substring(1, line.Length - 2).Trim();
                    else if (line.Contains("=") && !line.StartsWith(";"))
                        values[section + "." + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            string value;
            IniItems items = new IniItems();
            items.sys.url = values.TryGetValue("sys.url", out value) ? value : "";
            // int.Parse throws on a value that is not numeric, such as "800px", and that exception
            // leaves GetItems.
            items.robot.width = values.TryGetValue("robot.width", out value) ? int.Parse(value) : 0;
            items.robot.height = values.TryGetValue("robot.height", out value) ? int.Parse(value) : 0;
            items.cloud.url = values.TryGetValue("cloud.url", out value) ? value : "";
            items.cloud.user = values.TryGetValue("cloud.user", out value) ? value : "";
            items.cloud.secret = values.TryGetValue("cloud.secret", out value) ? value : "";
            return items;
        }
    }

    /// <summary>
    /// config.ini 的配置项
    /// </summary>
    public class IniItems
    {
        /// <summary>
        /// The groups are created eagerly, so their fields can be read without null checks even
        /// when the file is absent.
        /// </summary>
        public SysItem sys = new SysItem();
        public RobotItem robot = new RobotItem();
        public CloudItem cloud = new CloudItem();

        /// <summary>
        /// [sys] url：服务器地址
        /// </summary>
        public class SysItem
        {
            public string url;
        }

        /// <summary>
        /// [robot] 手写板坐标范围
        /// </summary>
        public class RobotItem
        {
            public int width;
            public int height;
        }

        /// <summary>
        /// [cloud] 笔迹识别云：地址（空时用程序自带的地址）和账号
        /// </summary>
        public class CloudItem
        {
            public string url;
            public string user;
            public string secret;
        }
    }
}
