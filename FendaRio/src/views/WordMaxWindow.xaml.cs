/*
 * Shows a document full-screen in an embedded browser, whose address is a configured base setting
 * followed by the given document address, and lets the user draw ink over it. The constructor
 * registers the window, loads strokes saved earlier for this document, and connects the control
 * bar's select, pen and eraser events to the shared DrawGroup helpers. Closing through the bar
 * saves the strokes under the same key, then closes the window. The Closed handler disposes the
 * browser and unregisters the window. The touch and mouse handlers switch the canvas cursor
 * between the pen cursor, the arrow and no cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.UIControls;

namespace FendaRio.views
{
    /// <summary>
    /// 全屏看文档：页面通过 jscomm.CallDocWindow 给出文档地址，用 officeweb365 在线预览；
    /// 可用画笔批注，笔迹按文档保存。
    /// </summary>
    public partial class WordMaxWindow : Window, IWindowWithBar
    {
        private ClassPackageModel m_model;
        private string m_docUrl;

        public WordMaxWindow(ClassPackageModel model, string docUrl)
        {
            InitializeComponent();

            WindowManager.RegisterWindow(WindowManager.PageType.kMaxWordWindow, this);

            m_model = model;
            m_docUrl = docUrl;
            Topmost = true;

            webBrowser.LifeSpanHandler = new CefSharpOpenPageSelf();
            webBrowser.Address = Properties.Settings.Default.officeweb365 + docUrl;
            // Loads strokes saved under the same mask type, key and "WordMaxWindow" tag that
            // CallClose saves with, so all three must stay in step.
            ShadeMaskTool.MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, InkKey(), "WordMaxWindow", ref this.windowInkcanvas);

            controlBar.SetParent(this);
            controlBar.SetMinPic();
            controlBar.SetBorderRadious();
            // 画笔等全屏按钮 + 关闭
            controlBar.Styletype = 0x3C01 | (uint)StyleType.CLOSE;

            controlBar.evClickSelect += CallSelect;
            controlBar.evClickPen += CallPen;
            controlBar.evClickEraser += CallErase;
        }

        private string InkKey()
        {
            // A non-empty AnsID takes precedence over Key, so strokes saved while AnsID was empty
            // are looked up by Key.
            return string.IsNullOrEmpty(m_model.AnsID) ? m_model.Key : m_model.AnsID;
        }

        public void CallSelect()
        {
            DrawGroup.CallSelect(this.windowInkcanvas);
        }

        public void CallPen()
        {
            DrawGroup.CallPen(this.windowInkcanvas, this.controlBar, this);
        }

        public void CallErase()
        {
            DrawGroup.CallErase(this.windowInkcanvas, this.controlBar, this, this);
        }

        public void CallClose()
        {
            // 笔迹按文档保存，再打开同一文档时恢复
            GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL, InkKey(), "WordMaxWindow", windowInkcanvas.Strokes);
            // The strokes are saved only on this path, before Close.
            Close();
        }

        public void CallRotate()
        {
        }

        public void CallReturn()
        {
        }

        public Tuple<bool, int, int> CallPrePage()
        {
            // This window has no paging, so both calls return the same status built from false, -1
            // and -1.
            return Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        public Tuple<bool, int, int> CallNextPage()
        {
            return Tool.GetLeftRightBtnStatus(false, -1, -1);
        }

        public void CallMaxWindow()
        {
        }

        public void CallPublish()
        {
        }

        public void CallExpandWindow()
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            webBrowser.Dispose();
            // Unregisters only if the manager still holds this instance, so a newer window of this
            // type stays registered.
            if (WindowManager.GetWindow(WindowManager.PageType.kMaxWordWindow) == this)
                WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxWordWindow, false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 控制条居中（宽度布局后才有）
            Canvas.SetLeft(this.controlBar, this.canvas.ActualWidth / 2 - this.controlBar.ActualWidth / 2);
            this.windowInkcanvas.EraserShape = new System.Windows.Ink.EllipseStylusShape(44, 44);
        }

        private void WindowInkcanvas_TouchDown(object sender, TouchEventArgs e)
        {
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
                // Restores the pen cursor that MouseUp replaced with the arrow.
                if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == Cursors.Arrow)
                    windowInkcanvas.Cursor = CursorInfo.GetNowCursor(PenCanvasType.MAXDETAILCOURSE);
            }
        }
    }
}
