/*
 * Initializes the CefSharp browser engine once, using default CefSettings, through a single static
 * call.
 */
using CefSharp;

namespace FendaRio.Common
{
    /// <summary>
    /// 浏览器内核初始化
    /// </summary>
    public class CefSetting
    {
        public static void Init()
        {
            Cef.Initialize(new CefSettings());
        }
    }
}
