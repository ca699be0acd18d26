/*
 * Gathers stateless static helpers: Unix time stamps, local data paths under the roaming AppData
 * folder, string and time formatting, visual and logical tree searches, canvas z-order, toolbar
 * button flags, short WPF animations, window ownership for timer windows, a messenger
 * notification, and JSON conversion of pen stroke points. The user-folder paths rely on the
 * logged-in user data in App being loaded first. The only shared value is the fixed epoch.
 */
using FendaRio.Controls;
using FendaRio.PaperPen;
using FendaRio.views;
using FendaRio.views.TimerControl;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FendaRio.Common
{
    /// <summary>
    /// 公共工具方法
    /// </summary>
    public static class Tool
    {
        /// <summary>
        /// This is the Unix epoch in UTC. Subtracting it from UtcNow gives the elapsed time, and
        /// the casts drop any fraction.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 当前毫秒时间戳
        /// </summary>
        public static ulong GetMilliSecondTimeStamp()
        {
            return (ulong)(DateTime.UtcNow - epoch).TotalMilliseconds;
        }

        /// <summary>
        /// 当前秒时间戳
        /// </summary>
        public static uint GetTimeStamp()
        {
            return (uint)(DateTime.UtcNow - epoch).TotalSeconds;
        }

        /// <summary>
        /// 本地数据目录（数据库、日志、用户文件）
        /// </summary>
        public static string GetLocalPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\FendaRio";
        }

        public static string GetDBPath()
        {
            return GetLocalPath() + "\\FendaRio.db";
        }

        /// <summary>
        /// 当前登录用户的目录
        /// </summary>
        public static string GetUserPath()
        {
            // App.publicUserData and its user info must be filled in, such as after login, before
            // this or GetUserHeaderImage is called.
            return GetLocalPath() + "\\" + App.publicUserData.userInfo.data.userAccount;
        }

        /// <summary>
        /// 程序所在目录
        /// </summary>
        public static string GetCurrentPath()
        {
            // The trailing separator is trimmed so callers can append "\\name" without producing a
            // double backslash.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 登录时保存的用户头像，没有时返回空串
        /// </summary>
        public static string GetUserHeaderImage()
        {
            string path = GetUserPath() + "\\header.jpg";
            return File.Exists(path) ? path : "";
        }

        public static string ToSqlString(string str)
        {
            // Each single quote is doubled so the text fits inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil.
            return str.Replace("'", "''");
        }

        /// <summary>
        /// 秒数转成 分:秒
        /// </summary>
        public static string ParseSecondToTimeString(double seconds)
        {
            // Fractions are dropped and minutes are not capped at 59. For example, 3725.9 gives
            // "62:05".
            int total = (int)seconds;
            return (total / 60).ToString("00") + ":" + (total % 60).ToString("00");
        }

        /// <summary>
        /// 秒数转成 时:分:秒
        /// </summary>
        public static string ParseSecondToHourTimeString(int seconds)
        {
            // For example, 3725 seconds gives "01:02:05". Hours show at least two digits and can
            // show more.
            return (seconds / 3600).ToString("00") + ":" + (seconds % 3600 / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }

        /// <summary>
        /// \uXXXX 转成字符
        /// </summary>
        public static string UnicodeToString(string str)
        {
            return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>
        /// 去掉返回内容前面的Notice提示，只保留json
        /// </summary>
        public static void FilterNoticeInfo(ref string str)
        {
            // Text before the first '{' is cut off. The string is left unchanged when it has no
            // '{' (index -1) or already starts with one (index 0).
            int index = str.IndexOf('{');
            if (index > 0)
                str = str.Substring(index);
        }

        public static Brush GetColorByHex(string hex)
        {
            // ColorConverter accepts forms such as "#RRGGBB", "#AARRGGBB" or a named colour, and
            // throws on anything else.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
        }

        /// <summary>
        /// 左右按钮状态：是否显示、能否向前、能否向后
        /// </summary>
        public static Tuple<bool, int, int> GetLeftRightBtnStatus(bool bShow, int nCurrent = -1, int nTotal = -1)
        {
            // Flags: 1 means a previous item exists, and 1 means a next item exists. For example,
            // item 0 of 3 gives (show, 0, 1) and item 2 of 3 gives (show, 1, 0). The defaults of
            // -1 give (show, 0, 0).
            return new Tuple<bool, int, int>(bShow, nCurrent > 0 ? 1 : 0, nCurrent < nTotal - 1 ? 1 : 0);
        }

        public static List<T> FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            List<T> list = new List<T>();
            // The search is depth-first and lists a parent before its descendants. It also keeps
            // searching inside matches, and it never includes obj itself.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                    list.Add((T)child);
                list.AddRange(FindVisualChild<T>(child));
            }
            return list;
        }

        public static T FindParent<T>(DependencyObject obj) where T : DependencyObject
        {
            // When there is no visual parent, the logical parent is used, which covers elements
            // hosted outside the visual tree. The method returns null if no ancestor of type T
            // exists.
            DependencyObject parent = VisualTreeHelper.GetParent(obj) ?? LogicalTreeHelper.GetParent(obj);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// 在容器里按名字找浏览器控件
        /// </summary>
        public static UIElement FindBroswerByName(Panel panel, string name)
        {
            // The search walks logical children depth-first and returns the first element whose
            // Name matches. It descends into child panels and into content controls whose Content
            // is a Panel.
            foreach (object child in LogicalTreeHelper.GetChildren(panel))
            {
                FrameworkElement element = child as FrameworkElement;
                if (element == null)
                    continue;
                if (element.Name == name)
                    return element;
                Panel sub = element as Panel;
                if (sub == null && element is ContentControl)
                    sub = (element as ContentControl).Content as Panel;
                if (sub == null && element is UserControl)
                    sub = (element as UserControl).Content as Panel;
                if (sub != null)
                {
                    UIElement found = FindBroswerByName(sub, name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 把浏览器控件从原来的容器里移出，便于放到别的窗口
        /// </summary>
        public static void RemoveBroswer(Panel panel)
        {
            // Each named browser is detached only when its direct parent is a Panel. A missing
            // name is skipped.
            foreach (string name in new[] { "webBrowser", "webBrowserError" })
            {
                FrameworkElement browser = FindBroswerByName(panel, name) as FrameworkElement;
                Panel parent = browser == null ? null : browser.Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(browser);
            }
        }

        /// <summary>
        /// 把元素放到画布最上层，返回新的层级；已在最上层，或刚加到画布上，返回-1
        /// </summary>
        public static int SetElementToCanvasTop(Canvas canvas, UIElement element)
        {
            // An element not yet on the canvas is only added, keeping its current ZIndex, and the
            // method returns -1.
            if (!canvas.Children.Contains(element))
            {
                canvas.Children.Add(element);
                return -1;
            }
            // This finds the highest ZIndex among the other children, or 0 if there are none. For
            // example, with others at 2 and 5 and the element at 3, the element is set to 6 and 6
            // is returned. With the element at 6, the result is -1. An element tied with the top
            // value is still raised.
            int top = canvas.Children.Cast<UIElement>().Where(e => e != element).Select(Panel.GetZIndex).DefaultIfEmpty(0).Max();
            if (Panel.GetZIndex(element) > top)
                return -1;
            Panel.SetZIndex(element, top + 1);
            return top + 1;
        }

        public static uint RemoveStyleType(this uint style, StyleType type)
        {
            // This clears the bits of type in style and leaves all other flags as they are.
            return style & ~(uint)type;
        }

        /// <summary>
        /// 工具栏加上某个按钮，并按给定顺序排列
        /// </summary>
        public static void AddStyleTypeWithSorted(ControlBar bar, StyleType type, string sorted)
        {
            // The button's flag is OR-ed in before Sort, so Sort sees the new button set.
            bar.Styletype = bar.Styletype | (uint)type;
            bar.Sort(sorted);
        }

        /// <summary>
        /// 工具栏去掉某个按钮，并按给定顺序排列
        /// </summary>
        public static void RemoveStyleTypeWithSorted(ControlBar bar, StyleType type, string sorted)
        {
            bar.Styletype = bar.Styletype.RemoveStyleType(type);
            bar.Sort(sorted);
        }

        /// <summary>
        /// 抖动提示
        /// </summary>
        public static void WindowShiver(UIElement element, double centerX, double centerY)
        {
            RotateTransform rotate = new RotateTransform(0, centerX, centerY);
            element.RenderTransform = rotate;
            DoubleAnimationUsingKeyFrames shake = new DoubleAnimationUsingKeyFrames();
            // Keyframes every 60 ms rock the element by ±3 degrees around the given center and end
            // level at 300 ms. The element's existing RenderTransform is replaced.
            double[] angles = { 0, -3, 3, -3, 3, 0 };
            for (int i = 0; i < angles.Length; i++)
                shake.KeyFrames.Add(new LinearDoubleKeyFrame(angles[i], KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(60 * i))));
            rotate.BeginAnimation(RotateTransform.AngleProperty, shake);
        }

        /// <summary>
        /// 从给定中心放大弹出
        /// </summary>
        public static void WindowScale(UIElement element, double centerX, double centerY, int milliseconds)
        {
            // Starting at scale 0 hides the element until it grows to full size. Both axes share
            // one animation, so they stay in step.
            ScaleTransform scale = new ScaleTransform(0, 0, centerX, centerY);
            element.RenderTransform = scale;
            DoubleAnimation grow = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(milliseconds));
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, grow);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, grow);
        }

        /// <summary>
        /// The owner is set before the position. Left and Top are in device-independent units.
        /// </summary>
        public static void WindowSetParent(Window child, Window parent, int left, int top)
        {
            child.Owner = parent;
            child.Left = left;
            child.Top = top;
        }

        public static void SetWindowOwner(Window window, Window owner)
        {
            // WPF throws if a window is made its own owner, so that case is skipped.
            if (window != owner)
                window.Owner = owner;
        }

        /// <summary>
        /// 让计时器保持在给定窗口之上
        /// </summary>
        public static void SetTimeTopmost(Window window)
        {
            // Every open TimeRunning window in the application gets this window as its owner,
            // which keeps it above this window.
            foreach (Window item in Application.Current.Windows)
            {
                if (item is TimeRunning)
                    SetWindowOwner(item, window);
            }
        }

        /// <summary>
        /// 计时器回到上课窗口之上
        /// </summary>
        public static void ReSetTimeOwner()
        {
            foreach (Window item in Application.Current.Windows)
            {
                // Each timer goes back to the owner stored in its own m_parent field.
                TimeRunning time = item as TimeRunning;
                if (time != null)
                    SetWindowOwner(time, time.m_parent);
            }
        }

        /// <summary>
        /// 窗口关闭时通知上课窗口重新显示画笔工具
        /// </summary>
        public static void NotifyShowDrawGroup(Window window)
        {
            // The message is addressed to WindowCourse under the HIDEDRAWGROUP token, with an
            // empty id and "visible" as the content.
            CmdMessagePack msg = new CmdMessagePack(window.GetType(), typeof(WindowCourse), "", "visible");
            Messenger.Default.Send<CmdMessagePack>(msg, "HIDEDRAWGROUP");
        }

        /// <summary>
        /// 笔迹字符串（每一笔为一组点）转成点列表，每一项是List&lt;RobotPoint&gt;
        /// </summary>
        public static List<object> ConvertStringToRobotPoint(ref string str)
        {
            // str must be a JSON array of arrays. Each inner array becomes one List<RobotPoint>
            // for one stroke, and malformed JSON throws.
            List<object> list = new List<object>();
            foreach (JToken step in JArray.Parse(str))
                list.Add(step.ToObject<List<RobotPoint>>());
            return list;
        }

        public static string ConvertRobotPointToSting(ref List<object> points)
        {
            // This serializes the stroke lists back into the JSON nested-array form that
            // ConvertStringToRobotPoint reads.
            return JsonConvert.SerializeObject(points);
        }
    }
}
