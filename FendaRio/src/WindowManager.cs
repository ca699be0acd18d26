/*
 * Keeps one registered window per PageType in a static dictionary and switches between them.
 * RegisterWindow makes each window borderless and maximized. PageToWindow copies the current
 * window's Left, Top, Width and Height into shared static fields, applies them to the target,
 * shows the target and hides the current window. A window must be registered before it can be
 * switched to, fetched or closed through this class.
 */
using System.Collections.Generic;
using System.Windows;

namespace FendaRio
{
    public class WindowManager
    {
        public enum PageType
        {
            kMainWindow = 0,
            kCourseWindow = 1,
            kMaxWindow = 2,
            kMaxPaperPenWindow = 3,
            kMaxHandwriteWindow = 4,
            kMaxWordWindow = 5,
            kMaxTempWritingWindow = 6,
            kMaxWriteCompareWindow = 7,
            /// <summary>
            /// Used only as the dictionary's initial capacity, not as a page.
            /// </summary>
            TotalWindowNumberFlag = 8,
        }

        public static Dictionary<PageType, Window> MapWindow = new Dictionary<PageType, Window>((int)PageType.TotalWindowNumberFlag);

        /// <summary>
        /// Written by SetWindowPos and read by GetWindowPos, so they hold the bounds of the last
        /// window switched away from.
        /// </summary>
        private static double left { get; set; }
        private static double top { get; set; }
        private static double width { get; set; }
        private static double height { get; set; }

        /// <summary>
        /// Returns false and leaves the current window visible when type is not registered.
        /// </summary>
        public static bool PageToWindow(Window pFromWindow, PageType type)
        {
            if (MapWindow == null)
            {
                return false;
            }
            if (MapWindow.ContainsKey(type))
            {
                SetWindowPos(pFromWindow);
                GetWindowPos(MapWindow[type]);
                MapWindow[type].Show();
                pFromWindow.Hide();
                return true;
            }
            return false;
        }

        private static void SetWindowPos(Window p)
        {
            left = p.Left;
            top = p.Top;
            width = p.Width;
            height = p.Height;
        }

        private static void GetWindowPos(Window p)
        {
            p.Left = left;
            p.Top = top;
            p.Width = width;
            p.Height = height;
        }

        /// <summary>
        /// A type that is already registered returns false, and the given window is left unchanged.
        /// </summary>
        public static bool RegisterWindow(PageType type, Window p)
        {
            if (MapWindow != null && !MapWindow.ContainsKey(type))
            {
                p.WindowStyle = WindowStyle.None;
                p.WindowState = WindowState.Maximized;
                MapWindow.Add(type, p);
                return true;
            }
            return false;
        }

        public static bool UnRegisterWindow(PageType type, bool bClose = true)
        {
            if (MapWindow != null && MapWindow.ContainsKey(type))
            {
                // With bClose false, the window is only removed from the map and stays open.
                if (bClose)
                {
                    Window window = GetWindow(type);
                    window.Close();
                }
                MapWindow.Remove(type);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes every registered window but leaves all entries in MapWindow, so GetWindow still
        /// returns them afterwards.
        /// </summary>
        public static void CloseAllWindows()
        {
            foreach (KeyValuePair<PageType, Window> item in MapWindow)
            {
                item.Value.Close();
            }
        }

        public static Window GetWindow(PageType type)
        {
            if (MapWindow != null && MapWindow.ContainsKey(type))
            {
                return MapWindow[type];
            }
            return null;
        }

        /// <summary>
        /// True when any registered type is something other than kMainWindow and kCourseWindow,
        /// such as kMaxWordWindow.
        /// </summary>
        public static bool IsExistSubjectMaxWindow()
        {
            bool exist = false;
            if (MapWindow != null)
            {
                foreach (PageType type in MapWindow.Keys)
                {
                    if (type != PageType.kMainWindow && type != PageType.kCourseWindow)
                    {
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }
    }
}
