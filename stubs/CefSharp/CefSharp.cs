// Stand-in for the CefSharp browser (CefSharp.Wpf), which is not served here: a renderer is not
// rebuilt. ChromiumWebBrowser keeps the page address, reports the load as the real control does
// (from a worker thread: OnFrameLoadStart, FrameLoadEnd, OnFrameLoadEnd, title) and runs no page:
// scripts and JavaScript objects are accepted and do nothing.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace CefSharp
{
    public enum CefErrorCode { None = 0, Aborted = -3 }
    [Flags]
    public enum CefEventFlags { MiddleMouseButton = 32 }
    public enum CefReturnValue { Continue = 1 }
    public enum CefMenuCommand { }
    public enum WindowOpenDisposition { }
    public enum CefTerminationStatus { }
    public enum UrlRequestStatus { }

    public interface IBrowserHost
    {
        void SendMouseWheelEvent(int x, int y, int deltaX, int deltaY, CefEventFlags modifiers);
    }

    public interface IBrowser
    {
        IBrowserHost GetHost();
    }

    public interface IWebBrowser
    {
        string Address { get; }
        bool IsBrowserInitialized { get; }
        void Reload(bool ignoreCache);
        void ExecuteScriptAsync(string script);
    }

    public interface IFrame { }
    public interface IRequest { }
    public interface IResponse { }
    public interface IContextMenuParams { }
    public interface IRunContextMenuCallback { }
    public interface IAuthCallback { }
    public interface IResponseFilter { }
    public interface ISslInfo { }
    public interface ISelectClientCertificateCallback { }

    public interface IMenuModel
    {
        void Clear();
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url) { Url = url; }
        public string Url { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url) { Url = url; }
        public string Url { get; private set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
    }

    public interface ILoadHandler
    {
        void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs);
        void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs);
        void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs);
        void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IRequestHandler
    {
        bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
        bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie);
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath);
        bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, string url);
        bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback);
        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status);
        void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);
        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);
        bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);
    }

    /// <summary>Popups: a page asks to open targetUrl; returning true cancels the popup.</summary>
    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, out IWebBrowser newBrowser);
    }

    public class JavascriptResponse
    {
    }

    /// <summary>A page function handed to .NET. No page runs here, so none can be executed.</summary>
    public interface IJavascriptCallback : IDisposable
    {
        bool CanExecute { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public class BindingOptions
    {
        public bool CamelCaseJavascriptNames { get; set; }
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public class CefSettings
    {
    }

    public static class Cef
    {
        public static bool Initialize(CefSettings settings)
        {
            return true;
        }
    }
}

namespace CefSharp.Wpf
{
    using System.Windows;
    using System.Windows.Controls;

    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Load()));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).TitleChanged?.Invoke(d, e)));

        private readonly Host host = new Host();

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
        }

        public bool IsBrowserInitialized { get { return true; } }

        public IWebBrowser WebBrowser { get { return this; } }

        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event DependencyPropertyChangedEventHandler TitleChanged;

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        public IBrowser GetBrowser()
        {
            return host;
        }

        public void Reload(bool ignoreCache)
        {
            Load();
        }

        public void Dispose()
        {
        }

        // Reports the load of the current address from a worker thread, as the browser does.
        private void Load()
        {
            string url = Address;
            if (string.IsNullOrEmpty(url))
                return;
            ILoadHandler handler = LoadHandler;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                if (handler != null)
                {
                    handler.OnLoadingStateChange(this, new LoadingStateChangedEventArgs());
                    handler.OnFrameLoadStart(this, new FrameLoadStartEventArgs(url));
                }
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
                if (handler != null)
                {
                    handler.OnFrameLoadEnd(this, new FrameLoadEndEventArgs(url));
                    handler.OnLoadingStateChange(this, new LoadingStateChangedEventArgs());
                }
                Dispatcher.BeginInvoke(new Action(() => SetValue(TitleProperty, url)));
            });
        }

        private class Host : IBrowser, IBrowserHost
        {
            public IBrowserHost GetHost() { return this; }

            public void SendMouseWheelEvent(int x, int y, int deltaX, int deltaY, CefEventFlags modifiers) { }
        }
    }
}
