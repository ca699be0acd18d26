/*
 * Hosts a CefSharp browser that shows one ClassPackageModel item: an external link, a slide deck,
 * or an exercise page whose preview or result address is picked by the item's Status. A second
 * browser shows a local reload page when loading fails. The constructor wires the browser handlers
 * and the JavaScript bridge before OnInit sets the address, so the bridge exists before the page
 * loads. Other parts of the app reach the page through Messenger tokens that become
 * ExecuteScriptAsync calls, and the page calls back through the nested callback manager, whose
 * methods open windows or reply with JSON. Touch drags become wheel events, and a load error swaps
 * in the reload view until the page is reloaded.
 */
#pragma warning disable CS1591
namespace FendaRio.Controls
{
    using GalaSoft.MvvmLight.Ioc;
    using FendaRio.Common;
    using FendaRio.Models;
    using FendaRio.PaperPen;
    using FendaRio.Protocol;
    using FendaRio.UIControls;
    using FendaRio.views;
    using FendaRio.ZhuGe.Common;
    using FendaRio.ZhuGe.Module;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using CefSharp;
    using CefSharp.Wpf;
    using GalaSoft.MvvmLight.Messaging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class PPTControl : UserControl
    {
        /// <summary>
        /// Browser host fetched on the first touch down; touch moves do nothing until it is set,
        /// and it is then kept for the control's lifetime.
        /// </summary>
        private IBrowserHost host;

        /// <summary>
        /// Shows the top-right status badge: INIT hides it, PUSH and PULL show it with their own
        /// background and label, and any other status leaves the badge as it was.
        /// </summary>
        public void SetRightTopBarStatus(SubjectStatus status)
        {
            if (status == SubjectStatus.INIT)
            {
                this.rightTopBorder.Visibility = Visibility.Collapsed;
                return;
            }

            if (status == SubjectStatus.PUSH)
            {
                this.rightTopBorder.Visibility = Visibility.Visible;
                // BrushConverter turns the hex string into a brush; the as cast gives null if the
                // conversion returns some other type.
                var bc = new System.Windows.Media.BrushConverter();
                this.rightTopBorder.Background = bc.ConvertFrom("#FFAD0B") as System.Windows.Media.Brush;
                this.rightTopStatus.Text = "进行中";
                return;
            }

            if (status == SubjectStatus.PULL)
            {
                this.rightTopBorder.Visibility = Visibility.Visible;
                var bc = new System.Windows.Media.BrushConverter();
                this.rightTopBorder.Background = bc.ConvertFrom("#00C18A") as System.Windows.Media.Brush;
                this.rightTopStatus.Text = "已完成";
                return;
            }
        }

        ~PPTControl()
        {
        }

        /// <summary>
        /// Analytics helpers resolved from the IoC container when the control is built, so they
        /// must be registered before any PPTControl is created.
        /// </summary>
        private readonly ZGExercise evExercise = SimpleIoc.Default.GetInstance<ZGExercise>();

        private readonly ZGMediaResource evMediaResource = SimpleIoc.Default.GetInstance<ZGMediaResource>();

        private ControlContainer m_parent = null;

        /// <summary>
        /// Bridge object exposed to the main page as jscomm; CEFSetting creates it, and the
        /// constructor then fills its currUrl with the chosen address.
        /// </summary>
        public ThisClassJSCallbackManager jsclass = null;

        private ClassPackageModel model = null;

        /// <summary>
        /// Set to true by CmjLoad whenever any frame finishes loading; nothing here resets it.
        /// </summary>
        public bool isload = false;

        /// <summary>
        /// True between a touch down and the matching touch up or leave; touch moves scroll only
        /// while it is set.
        /// </summary>
        private bool IsMouseDown = false;

        /// <summary>
        /// Position of the previous touch move, used to compute the scroll delta; it is cleared
        /// when the touch ends so the next drag starts with a delta of zero.
        /// </summary>
        private Point? LastSavedPoint = null;

        private string m_lastAddress = "";

        /// <summary>
        /// Order matters here: InitializeComponent creates the browsers that CEFSetting hooks,
        /// DataContext must be set before OnInit reads it, and jsclass exists only after
        /// CEFSetting, so its currUrl can be filled only after OnInit has chosen the address.
        /// </summary>
        public PPTControl(ClassPackageModel ctx, ControlContainer parent)
        {
            InitializeComponent();
            CEFSetting(ref ctx);
            this.SetParent(parent);
            this.DataContext = ctx;
            this.model = ctx;
            string addr = this.OnInit();
            if (this.jsclass != null)
            {
                this.jsclass.currUrl = addr;
            }

            // This registration lasts until Unloaded unregisters the control. The work is queued
            // on the control's dispatcher, so the browser is touched on its own thread whichever
            // thread sent the message.
            Messenger.Default.Register<CmdMessagePack>(
                this,
                "EXPAND_VALUE_CHANGE",
                (CmdMessagePack pack) =>
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        this.OnExpandValueChange(pack);
                    });
                });
        }

        /// <summary>
        /// Applies a zoom sent as a percentage: a msg of 150 becomes ZoomPage(1.5). Messages for
        /// other items, and messages that arrive before the browser is initialized, are dropped.
        /// </summary>
        private void OnExpandValueChange(CmdMessagePack pack)
        {
            ClassPackageModel ctx = this.DataContext as ClassPackageModel;
            if (pack.id == ctx.ID)
            {
                if (this.webBrowser.IsBrowserInitialized)
                {
                    double param = Convert.ToDouble(pack.msg) / 100;
                    this.webBrowser.ExecuteScriptAsync("ZoomPage(" + param + ")");
                }
            }
        }

        public void SetParent(ControlContainer ctrl)
        {
            this.m_parent = ctrl;
        }

        /// <summary>
        /// Hooks browser events and handlers and exposes a callback manager as jscomm in both
        /// browsers; the ref parameter is only read.
        /// </summary>
        private void CEFSetting(ref ClassPackageModel ctx)
        {
            this.webBrowser.FrameLoadEnd += this.OnBrowserFrameLoadEnd;
            this.webBrowser.TouchDown += this.webBrowser_TouchDown;
            this.webBrowser.TouchLeave += this.webBrowser_TouchLeave;
            this.webBrowser.TouchUp += this.webBrowser_TouchUp;
            this.webBrowser.TouchMove += this.webBrowser_TouchMove;
            this.webBrowser.LifeSpanHandler = new CefSharpOpenPageSelf();
            this.webBrowser.RequestHandler = new PPTControl.Requesthandler(this);
            this.webBrowser.LoadHandler = new PPTControl.CmjLoad(this);
            this.webBrowser.MenuHandler = new PPTControl.MenuHandler();
            this.webBrowser.TitleChanged += this.UrlChange;
            // The flag must be set before RegisterJsObject, which is the legacy binding API it
            // turns on.
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            if (this.webBrowser != null)
            {
                this.jsclass = new ThisClassJSCallbackManager(this);
                this.jsclass.ctx = ctx;
                this.webBrowser.RegisterJsObject("jscomm", this.jsclass, new BindingOptions { CamelCaseJavascriptNames = false });
            }

            // The error page gets its own callback manager with the same model, so calls such as
            // webViewReload from the reload page still reach this control; only the main browser's
            // instance is kept in jsclass.
            if (this.webBrowserError != null)
            {
                ThisClassJSCallbackManager js = new ThisClassJSCallbackManager(this);
                js.ctx = ctx;
                this.webBrowserError.RegisterJsObject("jscomm", js, new BindingOptions { CamelCaseJavascriptNames = false });
            }
        }

        /// <summary>
        /// Runs on every title change of the main browser and reports the current Address with the
        /// item's AnsID. A navigation that leaves the title unchanged is not reported. Link items
        /// also reset the detail mask for their AnsID.
        /// </summary>
        public void UrlChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                if (this.webBrowser != null && this.model != null)
                {
                    if (this.model.Type == "link")
                    {
                        GlobalDetailShadeMask.Reset(DetailShadeMaskType.PENSONDAL_DETAIL, this.model.AnsID, this.webBrowser.Address);
                    }
                    CmdMessagePack pack = new CmdMessagePack(GetType(), null, this.model.AnsID, this.webBrowser.Address);
                    Messenger.Default.Send<CmdMessagePack>(pack, "WEBPAGECHANGE");
                }
            });
        }

        /// <summary>
        /// Turns a vertical finger drag into a wheel event at the finger position. If the last
        /// point was y=100 and the finger is now at y=130, a delta of 30 is sent. The first move
        /// after a touch down has no saved point, so it sends a delta of 0. Horizontal movement
        /// never scrolls.
        /// </summary>
        private void webBrowser_TouchMove(object sender, TouchEventArgs e)
        {
            if (this.host != null && this.IsMouseDown == true)
            {
                TouchPoint tp = e.GetTouchPoint(sender as ChromiumWebBrowser);
                Point pos = tp.Position;
                if (this.LastSavedPoint.HasValue == false)
                    this.LastSavedPoint = pos;
                var x = (int)pos.X;
                var y = (int)pos.Y;
                var lx = (int)this.LastSavedPoint.Value.X;
                var ly = (int)this.LastSavedPoint.Value.Y;
                this.host.SendMouseWheelEvent(x, y, 0, y - ly, CefEventFlags.MiddleMouseButton);
                this.LastSavedPoint = pos;
            }
        }

        /// <summary>
        /// Only records the touch. Getting the host here lets later moves send events without
        /// asking the browser for it each time.
        /// </summary>
        private void webBrowser_TouchDown(object sender, TouchEventArgs e)
        {
            if (this.host == null)
            {
                this.host = this.webBrowser.GetBrowser().GetHost();
            }

            this.IsMouseDown = true;
        }

        /// <summary>
        /// Leave and up both end the drag, so a finger sliding off the browser stops scrolling.
        /// </summary>
        private void webBrowser_TouchLeave(object sender, TouchEventArgs e)
        {
            this.IsMouseDown = false;
            this.LastSavedPoint = null;
        }

        private void webBrowser_TouchUp(object sender, TouchEventArgs e)
        {
            this.IsMouseDown = false;
            this.LastSavedPoint = null;
        }

        /// <summary>
        /// Fires for every frame that finishes loading, so a page with subframes can log more than
        /// once. Only exercise items are tracked: status 0 logs a preview, status 4 logs a
        /// correction for AnsID, and link and ppt items log nothing here.
        /// </summary>
        private void OnBrowserFrameLoadEnd(object sender, FrameLoadEndEventArgs args)
        {
            if (model != null && model.Type != "link" && model.Type != "ppt")
            {
                ZGExercise.kExerciseType subType = ZGTool.GetSubjectType(model);
                if (model.Status == "0")
                {
                    evExercise.EventPreview(subType);
                }
                else if (model.Status == "4")
                {
                    evExercise.EventCorrect(model.AnsID, subType);
                }
            }
        }

        /// <summary>
        /// Chooses the main browser address from the model. Link and ppt items load Url directly
        /// and log access. Exercises use the preview page by Key for status 0 or 1 and the result
        /// page by AnsID for status 2 to 4. Any other status leaves the address as it was.
        /// Exceptions go to a message box instead of propagating, and the current address is
        /// returned either way.
        /// </summary>
        private string OnInit()
        {
            if (this.DataContext != null)
            {
                try
                {
                    var model = this.DataContext as ClassPackageModel;
                    if (model.Type == "link")
                    {
                        this.webBrowser.Address = model.Url;
                        this.evMediaResource.EventAccessWeb();
                    }
                    else if (model.Type == "ppt")
                    {
                        this.webBrowser.Address = model.Url;
                        this.evMediaResource.EventPlayPPT();
                    }
                    else
                    {
                        switch (model.Status)
                        {
                            case "0" :
                            case "1" :
                                {
                                    string url = UrlList.GetH5Preview(model.Key);
                                    this.webBrowser.Address = url;
                                    break;
                                }

                            case "2" :
                            case "3" :
                            case "4" :
                                {
                                    this.webBrowser.Address = UrlList.GetH5Result(model.AnsID, 100);
                                    break;
                                }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }

            this.m_lastAddress = this.webBrowser.Address;
            return this.webBrowser.Address;
        }

        /// <summary>
        /// Shows one student's answer from pen data. A CurrentIndex of -1 means no student is
        /// chosen and leaves the page unchanged; any other value must be a valid index into the raw
        /// answer list.
        /// </summary>
        public void CallStudentAnsByPaperPenMetaData(PaperPenMetaData md)
        {
            ClassPackageModel ctx = this.DataContext as ClassPackageModel;

            if (md.CurrentIndex != -1)
            {
                ExamScoreItem.StudentAnsItem item = md.raw_data.data.list[md.CurrentIndex];
                string url = UrlList.GetH5StudentResult(ctx.AnsID, item.uid, 100d);
                this.webBrowser.Address = url;
            }
        }

        /// <summary>
        /// Reruns OnInit, so the address is rebuilt from the model's current Type and Status; for
        /// example, an exercise whose Status moved from 0 to 2 switches from the preview page to
        /// the result page.
        /// </summary>
        public void CallResult()
        {
            this.OnInit();
        }

        /// <summary>
        /// Disposes both browsers and drops every Messenger registration for this control,
        /// including the ones made in the constructor and in Loaded. The browsers can't be used
        /// after this.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.webBrowser.Dispose();
            this.webBrowserError.Dispose();
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Focusing the page closes the star page and marks the parent container's window as
        /// selected.
        /// </summary>
        private void webBrowser_GotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<string>("", "CLOSESTARPAGE");
            if (this.m_parent != null)
            {
                this.m_parent.OnSelectedThisWindow();
            }
        }

        /// <summary>
        /// Clicking the reload view hides it and reloads the main page, ignoring the cache.
        /// </summary>
        private void UnloadWebView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ShowReloadView(false);
            this.webBrowser.WebBrowser.Reload(true);
        }

        /// <summary>
        /// Swaps which browser is visible. Hiding the reload view also reloads the main page
        /// ignoring the cache, so webViewReload needs no reload of its own. The work is queued on
        /// the dispatcher, so callers on any thread can use it.
        /// </summary>
        private void ShowReloadView(bool isShow)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                this.webBrowserError.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
                this.webBrowser.Visibility = isShow ? Visibility.Hidden : Visibility.Visible;
                if (!isShow)
                {
                    this.webBrowser.WebBrowser.Reload(true);
                }
            });
        }

        /// <summary>
        /// Registrations made here are removed by Unloaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<CmdMessagePack>(
                this,
                "MEDIA_STOP_PLAYING",
                (CmdMessagePack pack) =>
                {
                    // H5AudioPlay in another control sends that control's ID, so every control
                    // except the one starting audio pauses its page audio.
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        var ctx = this.DataContext as ClassPackageModel;
                        if (ctx != null && pack.id != ctx.ID)
                        {
                            this.webBrowser.ExecuteScriptAsync("AllH5AudioPause()");
                        }
                    });
                });
            Messenger.Default.Register<bool>(
                this,
                "TELLH5MAXWINDOW",
                (bool message) =>
                {
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        // bool.ToString gives True or False; lowercasing turns it into a
                        // JavaScript literal, as in rightFloatShowFn(true).
                        var parms = message.ToString();
                        this.webBrowser.ExecuteScriptAsync("rightFloatShowFn(" + parms.ToLower() + ")");
                    });
                });
            // The reload page is loaded from the application folder each time the control is
            // loaded.
            this.webBrowserError.Address = Tool.GetCurrentPath() + @"\wisePcReload.html";
        }

        /// <summary>
        /// Tells the page to close the float plate whose ID PostFloatPlate stored, passing it as an
        /// object with a single id field, then clears the stored ID.
        /// </summary>
        public void CloseFloatPlate()
        {
            string json = JsonConvert.SerializeObject(new { id = App.floatId });
            this.webBrowser.ExecuteScriptAsync("CloseFloatPlate(" + json + ")");
            App.floatId = "";
        }

        /// <summary>
        /// Asks the page to collect answers; does nothing before the browser is initialized.
        /// </summary>
        public void CallH5Pull()
        {
            if (this.webBrowser.IsBrowserInitialized)
                this.webBrowser.ExecuteScriptAsync("QuesCollect()");
        }

        private void webBrowser_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void webBrowser_Loaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Load handler that marks the control as loaded and switches to the reload view on load
        /// errors.
        /// </summary>
        public class CmjLoad : ILoadHandler
        {
            private PPTControl m_ctrl = null;

            public CmjLoad(PPTControl ctrl)
            {
                this.m_ctrl = ctrl;
            }

            public void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs frameLoadEndArgs)
            {
                this.m_ctrl.isload = true;
            }

            public void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs frameLoadStartArgs)
            {
            }

            /// <summary>
            /// Errors are only logged to the console, except that any code other than None or
            /// Aborted also shows the reload view and a failure toast on the UI thread. Aborted is
            /// raised when a load is cancelled, for example by a newer navigation, not by a network
            /// failure.
            /// </summary>
            public void OnLoadError(IWebBrowser chromiumWebBrowser, LoadErrorEventArgs loadErrorArgs)
            {
                Console.WriteLine("ErrorCode=====" + loadErrorArgs.ErrorCode.ToString());
                Console.WriteLine("ErrorText=====" + loadErrorArgs.ErrorText);
                Console.WriteLine("ErrorText=====" + loadErrorArgs.FailedUrl);

                if (this.m_ctrl != null && loadErrorArgs.ErrorCode != CefErrorCode.None && loadErrorArgs.ErrorCode != CefErrorCode.Aborted)
                    this.m_ctrl.Dispatcher.InvokeAsync(() =>
                    {
                        this.m_ctrl.ShowReloadView(true);
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("网络中断，请检查后重试");
                    });
            }

            public void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs loadingStateChangedArgs)
            {
            }
        }

        /// <summary>
        /// Clearing the menu model before the menu is shown removes every entry, so the pages get
        /// no context menu.
        /// </summary>
        internal class MenuHandler : IContextMenuHandler
        {
            public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                model.Clear();
            }

            public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                return false;
            }

            public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
            {
            }

            public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false;
            }
        }

        /// <summary>
        /// Request handler whose members let requests, cookies and navigation proceed; the control
        /// reference is stored but not read by these members.
        /// </summary>
        public class Requesthandler : IRequestHandler
        {
            private PPTControl m_ctrl = null;

            public Requesthandler(PPTControl ctrl)
            {
                this.m_ctrl = ctrl;
            }

            public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
            {
                return true;
            }

            public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, CefSharp.Cookie cookie)
            {
                return true;
            }

            public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
            {
                return true;
            }

            public IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
            {
                return null;
            }

            public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
            {
                return false;
            }

            public CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
            {
                return CefReturnValue.Continue;
            }

            /// <summary>
            /// Disposes the callback without continuing it and returns false, so a request with a
            /// certificate error is cancelled.
            /// </summary>
            public bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
            {
                if (callback != null && !callback.IsDisposed)
                {
                    callback.Dispose();
                }

                return false;
            }

            /// <summary>
            /// Returning true cancels opening the target URL in a new tab or window from the page.
            /// </summary>
            public bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
            {
                return true;
            }

            public void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath)
            {
            }

            public bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, string url)
            {
                return true;
            }

            public bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
            {
                return true;
            }

            public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
            {
            }

            public void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser)
            {
            }

            public void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
            {
            }

            public void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
            {
            }

            public bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
            {
                return false;
            }

            public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
            {
                return true;
            }
        }

        /// <summary>
        /// Object the pages call as jscomm. Its public methods can be called from JavaScript
        /// directly or by name through toLocalEvent, and most of them open windows or reply through
        /// an IJavascriptCallback.
        /// </summary>
        public class ThisClassJSCallbackManager
        {
            /// <summary>
            /// Model item set by CEFSetting; H5AudioPlay, SetH5InitParam and CallDocWindow read it,
            /// so they need it to be set.
            /// </summary>
            public ClassPackageModel ctx
            {
                get; set;
            }

            public object ans
            {
                get; set;
            }

            public string currUrl
            {
                get; set;
            }

            private PPTControl parent { get; set; }

            public ThisClassJSCallbackManager(PPTControl p)
            {
                this.parent = p;
            }

            /// <summary>
            /// Dispatches a call by method name. The name is trimmed, and the first public method
            /// with that exact name, inherited ones included, is invoked with param as its only
            /// argument, or with no arguments when param is null. Later overloads are never
            /// reached, and an unknown name does nothing.
            /// </summary>
            public void toLocalEvent(string name, object param)
            {
                var type = GetType();
                var methods = type.GetMethods();
                foreach (var method in methods)
                {
                    if (method.Name.Equals(name.Trim()))
                    {
                        if (param == null)
                            method.Invoke(this, null);
                        else
                            method.Invoke(this, new object[]
                        {
                            param
                        });
                        return;
                    }
                }
            }

            public void webViewReload()
            {
                this.parent.ShowReloadView(false);
            }

            /// <summary>
            /// Announces that this item started audio; the MEDIA_STOP_PLAYING handler in Loaded
            /// then pauses audio in every other control.
            /// </summary>
            public void H5AudioPlay()
            {
                CmdMessagePack pack = new CmdMessagePack(this.GetType(), null, this.ctx.ID, null);
                Messenger.Default.Send<CmdMessagePack>(pack, "MEDIA_STOP_PLAYING");
            }

            public string getAnimtPage()
            {
                Console.WriteLine("33333333333333");
                return string.Empty;
            }

            /// <summary>
            /// Opens the handwriting playback window with data from the JSON param. key and
            /// studentid must both be present, or the dictionary lookup throws. points is optional
            /// and is converted to robot points. Only one MaxHandWriteWindow is open at a time: if
            /// one already exists, nothing new is shown.
            /// </summary>
            public void CallOrbitWindow(object param)
            {
                var jsonParam = JObject.Parse(param.ToString());
                var dicParam = new Dictionary<string, string>();
                var key = "studentid";
                List<object> listRobt = new List<object>();
                if (jsonParam.ContainsKey(key))
                {
                    string tmpvalue = jsonParam.SelectToken(key).Value<string>();
                    dicParam.Add(key, tmpvalue);
                }

                key = "key";
                if (jsonParam.ContainsKey(key))
                {
                    string tmpvalue = jsonParam.SelectToken(key).Value<string>();
                    dicParam.Add(key, tmpvalue);
                }
 
                key = "points";
                if (jsonParam.ContainsKey(key))
                {
                    string tmpvalue = jsonParam.SelectToken(key).Value<string>();
                    var listdata = Tool.ConvertStringToRobotPoint(ref tmpvalue);
                    listRobt.AddRange(listdata);
                }

                logHelper.Info(GetType(), "call DeliverParam,param=" + jsonParam.ToString(), null);
                // Window creation and the Windows collection need the UI thread, so this call
                // blocks until the dispatcher has run the delegate.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    WindowCourse course = null;
                    bool isOpenrobot = false;
                    // course is the first WindowCourse found and becomes the parent; it stays null
                    // if none is open.
                    foreach (Window win in System.Windows.Application.Current.Windows)
                    {
                        if (course == null)
                            course = win as WindowCourse;
                        if (win is MaxHandWriteWindow && !isOpenrobot)
                        {
                            isOpenrobot = true;
                        }
                    }

                    if (isOpenrobot == false)
                    {
                        MaxHandWriteWindow win = new MaxHandWriteWindow(dicParam["key"], dicParam["studentid"], listRobt);
                        // Sized to the full primary screen width and to 56 pixels less than the
                        // primary screen height.
                        win.Height = SystemParameters.PrimaryScreenHeight - 56;
                        win.Width = SystemParameters.PrimaryScreenWidth;
                        win.Show();
                        Tool.WindowSetParent(win, course, 0, 0);
                    }

                    logHelper.Info(this.GetType(), "call UPDATE_HISTORYHANDWRITE,param=" + param.ToString(), null);
                });
            }

            public void CallExamHelpWindow(object param)
            {
                CmdMessagePack pack = new CmdMessagePack(this.GetType(), null, null, param);
                Messenger.Default.Send<CmdMessagePack>(pack, "CALL_EXAMHELP_WINDOW");
                logHelper.Info(this.GetType(), "call CallExamHelpWindow,param=" + param.ToString(), null);
            }

            public void GetH5SubexerID(object param)
            {
            }

            /// <summary>
            /// Replies to the page with its init data, an object with type from PackType and exid
            /// from Key. It runs on a task so the bridge call returns at once, and the using block
            /// disposes the callback after the reply.
            /// </summary>
            public void SetH5InitParam(IJavascriptCallback javascriptCallback)
            {
                Task.Factory.StartNew(async () =>
                {
                    using (javascriptCallback)
                    {
                        string json = JsonConvert.SerializeObject(new
                        {
                            type = this.ctx.PackType,
                            exid = this.ctx.Key
                        });

                        if (javascriptCallback.CanExecute)
                        {
                            await javascriptCallback.ExecuteAsync(json);
                        }
                    }
                });
            }

            /// <summary>
            /// Replies with isshow: 0 when the first resource package window with a subCon is
            /// maximized, 1 when it isn't, and 2 when no such window is open. The windows are read
            /// on the UI thread, and the reply is sent from the task afterwards.
            /// </summary>
            public void GetRightFloatStatus(IJavascriptCallback javascriptCallback)
            {
                Task.Factory.StartNew(async () =>
                {
                    using (javascriptCallback)
                    {
                        string isshow = "2";
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (Window item in Application.Current.Windows)
                            {
                                var win = item as ResourcePackgeWindow;
                                if (win != null && win.subCon != null)
                                {
                                    isshow = win.subCon.IsMax ? "0" : "1";
                                    break;
                                }
                            }
                        });

                        string json = JsonConvert.SerializeObject(new
                        {
                            isshow = isshow
                        });

                        if (javascriptCallback.CanExecute)
                        {
                            await javascriptCallback.ExecuteAsync(json);
                        }
                    }
                });
            }

            /// <summary>
            /// Opens a full-width document window for docUrl, parented to the first WindowCourse,
            /// without checking whether one is already open.
            /// </summary>
            public void CallDocWindow(string docUrl)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WindowCourse course = null;
                    foreach (Window win in System.Windows.Application.Current.Windows)
                    {
                        if (course == null)
                            course = win as WindowCourse;
                    }

                    WordMaxWindow word = new WordMaxWindow(this.ctx, docUrl);
                    word.Height = SystemParameters.PrimaryScreenHeight - 56;
                    word.Width = SystemParameters.PrimaryScreenWidth;
                    word.Show();
                    Tool.WindowSetParent(word, course, 0, 0);
                });
            }

            /// <summary>
            /// Shows an image full screen. The file name is the part of url after the last slash,
            /// so a url ending in /a/b.png is saved as b.png in the user folder. A file already
            /// there is reused without downloading, and a failed download shows a message and opens
            /// nothing.
            /// </summary>
            public void PostImageURL(object param)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var jsonparam = JObject.Parse(param.ToString());
                    var url = jsonparam.SelectToken("url").Value<string>();
                    var dir = Tool.GetUserPath();
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    var bitpath = dir + "\\" + Path.GetFileName(url.Substring(url.LastIndexOf('/') + 1, url.Length - url.LastIndexOf('/') - 1));
                    if (File.Exists(bitpath) == false)
                    {
                        try
                        {
                            DownLoader.run(url, bitpath);
                        }
                        catch
                        {
                            WelnetorMessageBox.ShowMessage("图片加载失败！", "确认", "取消", 0, "");
                            return;
                        }
                    }

                    WindowCourse course = null;
                    foreach (Window win in System.Windows.Application.Current.Windows)
                    {
                        if (course == null)
                            course = win as WindowCourse;
                    }

                    MaxImageWindow image = new MaxImageWindow(true);

                    BitmapImage bitmap = new BitmapImage(new Uri(bitpath, UriKind.Absolute));
                    var h = SystemParameters.PrimaryScreenHeight - 56;
                    var w = SystemParameters.PrimaryScreenWidth;
                    // Images taller than the usable height are top aligned. Height is never capped
                    // but width is capped at the screen width, so a 3000x1000 image on a 1920-wide
                    // screen gets width 1920 and height 1000.
                    if (bitmap.PixelHeight > h)
                        image.imgPar.VerticalAlignment = VerticalAlignment.Top;
                    image.imgPar.Height = image.img.Height = bitmap.PixelHeight;
                    image.imgPar.Width = image.img.Width = bitmap.PixelWidth > w ? w : bitmap.PixelWidth;

                    image.img.Source = bitmap;
                    image.Owner = course;
                    image.Show();
                });
            }

            /// <summary>
            /// Stores the float plate ID sent by the page for CloseFloatPlate and notifies
            /// REMEMBERbAR listeners; the JSON must contain id.
            /// </summary>
            public void PostFloatPlate(object parm)
            {
                JObject jsonparam = JObject.Parse(parm.ToString());
                App.floatId = jsonparam.SelectToken("id").Value<string>();
                Messenger.Default.Send<string>("", "REMEMBERbAR");
            }
        }
    }
}
