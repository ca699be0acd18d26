/*
 * Full-screen host for a resource taken from a ControlContainer panel. The panel's browser or
 * video element, and an optional error element, are moved into subCon; for a browser, the ink
 * saved for the current page is restored. Bar buttons either forward to the panel (return, paging,
 * publish, rotate) or switch ink tools after saving the current strokes. Messenger channels keep
 * the publish status, page-change ink clearing and the bar style in step with the panel. Leaving
 * goes through CallMaxWindow, which saves the ink and hands the element back, or CallClose, which
 * drops the ink and asks the course window to close the panel; both unregister and close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using CefSharp.Wpf;
using FendaRio.Common;
using FendaRio.Controls;
using FendaRio.Models;

namespace FendaRio.views
{
    /// <summary>
    /// 资源全屏窗口（题目、链接、课件、视频）：面板的浏览器或视频移到这里，返回时交回面板。
    /// 与纸笔的 MaxPaperPenResultWindow 相对应。
    /// </summary>
    public partial class ResourcePackgeWindow : Window, IWindowWithBar
    {
        /// <summary>
        /// Backing field for IsPublish; FollowParentBar reassigns it through the property to push
        /// the state to the bar again.
        /// </summary>
        private SubjectStatus isPublish;
        public ClassPackageModel Model { get; set; }

        public ControlContainer m_parent { get; set; }

        /// <summary>
        /// The panel's resource type string; only "video" enables rotation, and the string is
        /// handed back unchanged on exit.
        /// </summary>
        private string m_type;
        private UIElement m_control;
        private UIElement m_controlError;
        private ChromiumWebBrowser m_webbrowser = null;
        /// <summary>
        /// Tracks the previous page address so the page-change handler can tell a preview-to-result
        /// switch apart from other navigation.
        /// </summary>
        private string strLastAddress = "";

        /// <summary>
        /// 发布标识。
        /// </summary>
        public SubjectStatus IsPublish
        {
            get { return isPublish; }
            set
            {
                isPublish = value;
                // Every assignment, even of the same value, redraws the push/pull state on the
                // bar.
                this.controlBar.SetPushOrPullStatus(isPublish);
            }
        }

        public ResourcePackgeWindow(ControlContainer container, string type, UIElement control, UIElement controlError)
        {
            InitializeComponent();

            WindowManager.RegisterWindow(WindowManager.PageType.kMaxWindow, this);

            m_parent = container;
            Model = container.m_dataContext;
            m_type = type;
            m_control = control;
            m_controlError = controlError;
            subCon.Children.Add(control);
            if (controlError != null)
                subCon.Children.Add(controlError);
            // 发布后的题目页面只给了 1132/1920 的宽度，这时页面不是最大
            FrameworkElement element = control as FrameworkElement;
            // A control with auto width (NaN) counts as full width; a control with a fixed width,
            // such as 1132, gives IsMax false.
            subCon.IsMax = element == null || double.IsNaN(element.Width);

            // Ink saving and restoring, page-change handling and bar following only apply when the
            // moved control is a ChromiumWebBrowser; a video leaves this null.
            m_webbrowser = control as ChromiumWebBrowser;
            if (m_webbrowser != null)
            {
                strLastAddress = m_webbrowser.Address;
                // 这个答案（或题目）在这个页面上保存过的笔迹
                ShadeMaskTool.MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, InkKey(), m_webbrowser.Address, ref this.windowInkcanvas);
            }

            Topmost = true;
            controlBar.SetParent(this);
            controlBar.SetMinPic();
            controlBar.progress.changeNotify = ExpandValueChange;
            controlBar.SetBorderRadious();
            // 画笔等全屏按钮 + 面板的按钮 + 小屏；题目、链接、课件由面板随后按自己的样式重设
            controlBar.Styletype = 0x3C01 | container.controlBar.Styletype;

            controlBar.evClickSelect += CallSelect;
            controlBar.evClickPen += CallPen;
            controlBar.evClickEraser += CallErase;

            Messenger.Default.Register<CmdMessagePack>(this, "CmdContainerToMaxWindow", (pack) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    OnCmdContainerToMaxWindow(pack);
                });
            });
            Messenger.Default.Register<CmdMessagePack>(this, "WEBPAGECHANGE", (pack) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    // Messages are matched on AnsID, not ID, so only pages belonging to this
                    // answer affect this window's ink.
                    if (m_webbrowser != null && pack != null && pack.id == Model.AnsID)
                    {
                        string strAddress = pack.msg as string;
                        // 链接换页就清笔迹；题目只在预览页换到结果页时清
                        if (Model.Type == "link" || (strLastAddress.Contains("renderpage=question-preview") && strAddress.Contains("renderpage=question-result")))
                            windowInkcanvas.Strokes.Clear();
                        // The address is recorded even when no clearing happens, so the next
                        // comparison is against the latest page.
                        strLastAddress = strAddress;
                    }
                });
            });
            // 页面打开浮层时面板的工具条换了样式（见 ControlContainer），全屏工具条跟着换；
            // 优先级低于面板的处理，保证面板先改完
            if (m_webbrowser != null)
            {
                Messenger.Default.Register<string>(this, "REMEMBERbAR", (message) =>
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        FollowParentBar();
                    }, DispatcherPriority.Background);
                });
            }
        }

        private string InkKey()
        {
            // Ink is stored under the answer ID when the resource has one, otherwise under its
            // Key; saving, restoring and clearing all use this same key.
            return string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
        }

        private void ExpandValueChange(double value)
        {
            // Forwards zoom slider changes to the PPTControl with the same model ID.
            CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(PPTControl), Model.ID, value);
            Messenger.Default.Send(msgPack, "EXPAND_VALUE_CHANGE");
        }

        /// <summary>
        /// 全屏工具条 = 画笔等全屏按钮(0x3C01) + 面板工具条的按钮
        /// </summary>
        private void FollowParentBar()
        {
            controlBar.Styletype = 0x3C01 | m_parent.controlBar.Styletype;
            // Reassigning through the property reapplies the push/pull status after the style
            // change.
            IsPublish = isPublish;
        }

        private void OnCmdContainerToMaxWindow(CmdMessagePack pack)
        {
            // Only messages addressed to this window type for this resource are handled.
            if (pack.ToClass != typeof(ResourcePackgeWindow) || pack.id != Model.ID)
                return;
            if ((pack.msg as string) == "hasPush")
            {
                // "hasPush" only moves INIT to PUSH, so it never overrides a status that is
                // already PUSH or PULL; "hasPull" always sets PULL.
                if (IsPublish == SubjectStatus.INIT)
                    IsPublish = SubjectStatus.PUSH;
            }
            else if ((pack.msg as string) == "hasPull")
            {
                IsPublish = SubjectStatus.PULL;
            }
        }

        public void CallSelect()
        {
            // The current strokes are saved before the tool changes, so they are not lost when the
            // drawing mode switches; the same applies to the pen and eraser below.
            if (m_webbrowser != null)
                ShadeMaskTool.SaveHandWrite(InkKey(), m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            DrawGroup.CallSelect(this.windowInkcanvas);
        }

        public void CallPen()
        {
            if (m_webbrowser != null)
                ShadeMaskTool.SaveHandWrite(InkKey(), m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            DrawGroup.CallPen(this.windowInkcanvas, this.controlBar, this);
        }

        public void CallErase()
        {
            if (m_webbrowser != null)
                ShadeMaskTool.SaveHandWrite(InkKey(), m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            DrawGroup.CallErase(this.windowInkcanvas, this.controlBar, this, this);
        }

        public void CallClose()
        {
            Tool.NotifyShowDrawGroup(this);
            // 关闭清掉这个答案的笔迹（返回面板时则是保存）
            GlobalDetailShadeMask.ClearByKey(DetailShadeMaskType.PENSONDAL_DETAIL, InkKey());
            // 面板收到后关闭自己
            CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), Model.ID, "close");
            Messenger.Default.Send(msgPack, "SendFromMaxWindow");
            // Unregistering before Close stops late messages from reaching a closing window;
            // Window_Closed unregisters again without harm.
            Messenger.Default.Unregister(this);
            Close();
        }

        public void CallRotate()
        {
            // Rotation is passed on only for video resources; for other types the button does
            // nothing.
            if (m_type == "video")
                m_parent.CallRotate();
        }

        public void CallReturn()
        {
            m_parent.CallReturn();
            // The panel's return handling may change its bar style, so the full-screen bar copies
            // it afterwards.
            FollowParentBar();
        }

        public Tuple<bool, int, int> CallPrePage()
        {
            return m_parent.CallPrePage();
        }

        public Tuple<bool, int, int> CallNextPage()
        {
            return m_parent.CallNextPage();
        }

        /// <summary>
        /// 退出全屏：保存笔迹，缩放回100，把浏览器（或视频）交回面板
        /// </summary>
        public void CallMaxWindow()
        {
            Tool.NotifyShowDrawGroup(this);
            if (m_webbrowser != null)
                GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, InkKey(), m_webbrowser.Address, windowInkcanvas.Strokes);

            // Resets zoom to 100 before the content leaves, so the panel receives it unzoomed.
            controlBar.progress.bar.Value = 100;
            controlBar.progress.ModifyOpactity();

            // A WPF element can have only one parent, so subCon must release the control before
            // the panel can add it back.
            subCon.Children.Clear();
            m_parent.ReCallMaxWindow(m_type, m_control, m_controlError);

            // 面板工具条去掉全屏才有的按钮，左右翻页状态照搬
            m_parent.controlBar.Styletype = Tool.RemoveStyleType(controlBar.Styletype, (StyleType)15617);
            var groupt = controlBar.GetLeftRightBtnTuple();
            // The left/right paging button state is copied from this bar, so the panel shows the
            // same paging state as full screen.
            m_parent.controlBar.ShowLeftRightBtn(ref groupt);
            Messenger.Default.Unregister(this);
            Close();
        }

        public void CallPublish()
        {
            m_parent.CallPublish();
        }

        public void CallExpandWindow()
        {
            Point pt = controlBar.btnExpandWindow.TranslatePoint(new Point(), controlBar);
            // 缩放条（宽 progress.Width）居中在 60 宽的放大按钮上
            controlBar.tlt.X = pt.X - (controlBar.progress.Width - 60) / 2;
            controlBar.progress.show();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            // A newer max window may already have taken the kMaxWindow slot, so only this instance
            // unregisters itself.
            if (WindowManager.GetWindow(WindowManager.PageType.kMaxWindow) == this)
                WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxWindow, false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 控制条居中（宽度布局后才有）
            Canvas.SetLeft(this.controlBar, this.canvas.ActualWidth / 2 - this.controlBar.ActualWidth / 2);
            this.windowInkcanvas.EraserShape = new System.Windows.Ink.EllipseStylusShape(44, 44);
        }

        private void WindowInkcanvas_TouchDown(object sender, TouchEventArgs e)
        {
            // A touch shows the pen cursor only when the cursor is unset or hidden, so a cursor
            // that is already custom stays.
            if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == Cursors.None)
                windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
        }

        private void WindowInkcanvas_TouchLeave(object sender, TouchEventArgs e)
        {
            windowInkcanvas.Cursor = Cursors.None;
        }

        private void WindowInkcanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            windowInkcanvas.Cursor = Cursors.Arrow;
        }

        private void WindowInkcanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A left-button press replaces only a missing or arrow cursor with the pen cursor;
                // MouseUp sets it back to the arrow.
                if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == Cursors.Arrow)
                    windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
            }
        }
    }

    /// <summary>
    /// 全屏窗口里放页面的容器；IsMax 表示页面占满整个宽度（页面经 jscomm.GetRightFloatStatus 读取）
    /// </summary>
    public class ResourceSubContainer : Grid
    {
        public bool IsMax { get; set; }
    }
}
