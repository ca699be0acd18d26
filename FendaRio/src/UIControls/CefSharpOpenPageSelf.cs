/*
 * Stops pages from opening popup windows in CefSharp and loads the requested address in the same
 * ChromiumWebBrowser instead.
 */
using System;
using CefSharp;
using CefSharp.Wpf;

namespace FendaRio.UIControls
{
    /// <summary>
    /// 页面要打开新窗口（target=_blank、window.open）时，不弹窗，在当前浏览器里打开
    /// </summary>
    public class CefSharpOpenPageSelf : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, out IWebBrowser newBrowser)
        {
            // The out parameter must be assigned even though no new browser is created.
            newBrowser = null;
            ChromiumWebBrowser web = chromiumWebBrowser as ChromiumWebBrowser;
            // For any other IWebBrowser the popup is still cancelled, but nothing is loaded.
            if (web != null)
            {
                // 浏览器的回调不在界面线程上
                web.Dispatcher.BeginInvoke(new Action(() => { web.Address = targetUrl; }));
            }
            // 返回true取消弹窗
            return true;
        }
    }
}
