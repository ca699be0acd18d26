/*
 * Hosts a maximized view of one class-package item, built from the container's data model and the
 * browser elements that the container hands over. The constructor chooses the child view for the
 * grid by Model.Status: a student-answer control, a column-result or card view, or the bare
 * browser elements. Control-bar buttons and messenger channels drive the window after that: tool
 * buttons save ink strokes under AnsID (or Key) plus the page address, push/pull messages change
 * the publish state, and page-change messages clear the ink. CallMaxWindow and CallClose tear the
 * window down, unregister it from the messenger and close it. CallMaxWindow hands the browsers
 * back to the parent through ReCallMaxWindow, while CallClose ends the subject instead. Child
 * views are found again through the names "subcontainer" and "ColumnResult", which the grid
 * registers when it adds them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FendaRio.Controls;
using Brushes = System.Windows.Media.Brushes;
using FendaRio.Common;
using FendaRio.ViewModel;
using System.Windows.Ink;
using System.Linq;
using FendaRio.Models;
using FendaRio.views;
using System.Collections.Generic;
using System.Media;
using GalaSoft.MvvmLight.Messaging;
using CefSharp.Wpf;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using System.Windows.Interop;
using FendaRio.Protocol;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// MaxPaperPenResultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaxPaperPenResultWindow : Window,IWindowWithBar
    {
        private const int nSleepTime = 1000;
        private SubjectStatus isPublish;
        public ClassPackageModel Model { get; set; }

        /// <summary>
        /// Container that opened this window; it supplies Model, takes the browsers back in
        /// CallMaxWindow and handles CallPublish.
        /// </summary>
        public ControlContainer m_parent { get; set; }

        /// <summary>
        /// Set only by ShowColumnPage, to the column view it creates.
        /// </summary>
        public ColumnResult subRemarked { get; set; }

        /// <summary>
        /// Set only when a "hasPush" message builds a new answer control in
        /// OnCmdContainerToMaxWindow.
        /// </summary>
        public StuAnswerControl subRemarking { get; set; }

        /// <summary>
        /// 窗口中心坐标。
        /// </summary>
        public double WindowCenterX { get; set; }
        /// <summary>
        /// Both centre values are set only in Window_Loaded, as half the canvas's actual size, so
        /// they read 0 until the window has loaded.
        /// </summary>
        public double WindowCenterY { get; set; }

        /// <summary>
        /// 发布标识。
        /// </summary>
        public SubjectStatus IsPublish
        {
            get { return isPublish; }
            set
            {
                isPublish = value;
                // Only PUSH, INIT and PULL reach the control bar; any other value is stored but
                // leaves the bar as it was.
                if (isPublish == SubjectStatus.PUSH)
                {
                    this.controlBar.SetPushOrPullStatus(SubjectStatus.PUSH);
                }
                else if (isPublish == SubjectStatus.INIT)
                {
                    this.controlBar.SetPushOrPullStatus(SubjectStatus.INIT);
                }
                else if (isPublish == SubjectStatus.PULL)
                {
                    this.controlBar.SetPushOrPullStatus(SubjectStatus.PULL);
                }
            }
        }

        /// <summary>
        /// Current expand value. It starts at 100, is updated by ExpandValueChange and AddExpandBar
        /// (to 150 or 100), and is passed to the child views on return and page turns.
        /// </summary>
        private double dCurrExpandValue = 100;
        /// <summary>
        /// Last browser address seen; the WEBPAGECHANGE handler compares each new address with it
        /// to decide whether to clear the ink.
        /// </summary>
        private string strLastAddress = "";
        /// <summary>
        /// Holds the ppt element only when it is a ChromiumWebBrowser; while it is null, no ink is
        /// loaded or saved per address.
        /// </summary>
        private ChromiumWebBrowser m_webbrowser = null;

        /// <summary>
        /// Only initializes the XAML, leaving Model and m_parent unset, so methods that read them
        /// need the other constructor.
        /// </summary>
        public MaxPaperPenResultWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Callback given to the control bar's progress element. It broadcasts the new value on
        /// "EXPAND_VALUE_CHANGE", addressed to PPTControl with Model.ID, and then records it
        /// locally.
        /// </summary>
        private void ExpandValueChange(double value)
        {
            CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(PPTControl), Model.ID, value);
            Messenger.Default.Send(msgPack, "EXPAND_VALUE_CHANGE");
            dCurrExpandValue = value;
        }

        public MaxPaperPenResultWindow(ControlContainer container, UIElement ppt, UIElement pptError = null)
        {
            InitializeComponent();

            // Registered as the kMaxPaperPenWindow page; Window_Closed removes this registration.
            WindowManager.RegisterWindow(WindowManager.PageType.kMaxPaperPenWindow, this);

            m_parent = container;
            Model = container.m_dataContext;
            m_webbrowser = ppt as ChromiumWebBrowser;
            if (m_webbrowser != null)
            {
                strLastAddress = m_webbrowser.Address;
                // Ink is keyed by AnsID, or by Key when AnsID is empty (AnsID "" and Key "k1" give
                // "k1"); the tool handlers and CallClose build the same key so that saved and
                // loaded strokes match.
                string strkey = string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
                // Loads any strokes stored for this key and the current address onto the window's
                // ink canvas.
                ShadeMaskTool.MaskAddStrokes(DetailShadeMaskType.PENSONDAL_DETAIL, strkey, m_webbrowser.Address, ref this.windowInkcanvas);
            }

            Topmost = true;
            controlBar.SetParent(this);
            controlBar.SetMinPic();
            // Progress-bar changes come back through ExpandValueChange.
            controlBar.progress.changeNotify = new processsBar.NotifyValueChange(ExpandValueChange);
            controlBar.SetBorderRadious();

            // Each tool button first saves the current strokes and then switches the ink canvas
            // mode.
            controlBar.evClickSelect += CallSelect;
            controlBar.evClickPen += CallPen;
            controlBar.evClickEraser += CallErase;

            // Handlers run through Dispatcher.InvokeAsync so that the work on controls happens on
            // this window's UI thread, whatever thread sent the message.
            Messenger.Default.Register<CmdMessagePack>(this,
            "CmdContainerToMaxWindow", (pack) =>
            {
                Dispatcher.InvokeAsync(delegate
                {
                    OnCmdContainerToMaxWindow(pack);
                });
            });

            // Resets the expand bar to 100, refreshes its opacity and removes the EXPAND style
            // from the control bar.
            Messenger.Default.Register<string>(this, "REMOVEEXPAND", (message)=> {
                this.Dispatcher.InvokeAsync(() =>
                {
                    controlBar.progress.bar.Value = 100;
                    controlBar.progress.ModifyOpactity();
                    Tool.RemoveStyleTypeWithSorted(controlBar, StyleType.EXPAND, "0123");
                });
            });
            // Reacts only when there is a browser and the message id equals AnsID. Items of type
            // "link" clear the ink on any navigation. Other types clear it only on a move from a
            // preview page to a result page; for example, "...renderpage=question-preview..."
            // followed by "...renderpage=question-result..." clears, while result to result keeps
            // the strokes.
            Messenger.Default.Register<CmdMessagePack>(this, "WEBPAGECHANGE", (pack) =>
            {
                Dispatcher.InvokeAsync(delegate
                {
                    if (m_webbrowser != null)
                    {
                        if ((pack != null) && (pack.id == Model.AnsID))
                        {
                            string strAddress = pack.msg as string;
                            if (Model.Type == "link")
                            {
                                windowInkcanvas.Strokes.Clear();
                            }
                            else
                            {
                                if (strLastAddress.Contains("renderpage=question-preview") && strAddress.Contains("renderpage=question-result"))
                                    windowInkcanvas.Strokes.Clear();
                            }
                            // The last address is updated even when the strokes were kept, so the
                            // next comparison starts from this page.
                            strLastAddress = strAddress;
                        }
                    }
                });
            });

            // Status "1" hosts an answer control that wraps the browsers.
            if (Model.Status == "1")
            {
                var control = App.GetStuAnswerControl(Model);
                control.Init(this);
                FrameworkElement element = control as FrameworkElement;
                if (element.GetType().Equals(typeof(StuAnswerControl)))
                {
                    // Any answer control registered earlier is taken out of the grid so that only
                    // one is hosted.
                    StuAnswerControl realControl = grid.FindName("subcontainer") as StuAnswerControl;
                    if (realControl != null)
                    {
                        grid.Children.Remove(realControl);
                    }
                    StuAnswerControl newCtrl = element as StuAnswerControl;
                    newCtrl.SetBrowserPage(ppt, pptError, Model.Status);
                    grid.Children.Add(element);
                    element.HorizontalAlignment = HorizontalAlignment.Center;
                    element.VerticalAlignment = VerticalAlignment.Center;
                    grid.RegisterName("subcontainer", newCtrl);
                }
            }
            else if (Int32.Parse(Model.Status) >= 2)
            {
                // Status "4" for types other than "ans": with Biz "336" the stored page type
                // decides (a ColumnPage gives the column view; CardPage or missing data gives the
                // card view), and any other Biz always gives the column view. Other statuses of 2
                // or more, and type "ans", get the card view.
                if (Model.Status == "4" && Model.Type != "ans")
                {
                    if (Model.Biz == "336")
                    {
                        var _pageInfo = GlobalPaperPenData.GetData(Model.ID);
                        if (_pageInfo != null && _pageInfo.PageType == PAGE_TYPE.ColumnPage)
                        {
                            ShowColumnPage(ppt, pptError);
                        } else {
                            ShowCardPage(ppt, pptError);
                        }
                    }
                    else
                    {
                        ShowColumnPage(ppt, pptError);
                    }
                }
                else
                {
                    ShowCardPage(ppt, pptError);
                }
            }
            else if (Model.Status == "0")
            {
                // Status "0" places the browsers straight into the grid. Other statuses below 2,
                // apart from "1", add nothing.
                grid.Children.Add(ppt);
                grid.Children.Add(pptError);
            }
        }

        /// <summary>
        /// Saves the strokes drawn so far under the ink key and current address before the select
        /// mode changes the canvas; CallPen and CallErase do the same before their own mode switch.
        /// </summary>
        public void CallSelect()
        {
            if (m_webbrowser != null)
            {
                string strKey = string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
                ShadeMaskTool.SaveHandWrite(strKey, m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            }

            DrawGroup.CallSelect(this.windowInkcanvas);
        }

        public void CallPen()
        {
            if (m_webbrowser != null)
            {
                string strKey = string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
                ShadeMaskTool.SaveHandWrite(strKey, m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            }

            DrawGroup.CallPen(this.windowInkcanvas, this.controlBar, this);
        }

        public void CallErase()
        {
            if (m_webbrowser != null)
            {
                string strKey = string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
                ShadeMaskTool.SaveHandWrite(strKey, m_webbrowser.Address, m_webbrowser.Address, ref this.windowInkcanvas);
            }

            DrawGroup.CallErase(this.windowInkcanvas, this.controlBar, this, this);
        }

        /// <summary>
        /// Creates the column view, keeps it in subRemarked and gives it the browsers. After adding
        /// it to the grid, it calls OnFinishAdd and registers the view as "ColumnResult", the name
        /// that CallReturn, the page-turn methods and CallMaxWindow look up.
        /// </summary>
        private void ShowColumnPage(UIElement ppt,UIElement pptError){
            var colResult = new ColumnResult(this, Model);
            if (colResult.GetType().Equals(typeof(ColumnResult)))
            {
                ColumnResult realControl = colResult as ColumnResult;
                subRemarked = realControl;
                subRemarked.SetBrowserPage(ppt, pptError, Model.Status);
                grid.Children.Add(realControl);
                realControl.OnFinishAdd(null);
                colResult.HorizontalAlignment = HorizontalAlignment.Center;
                colResult.VerticalAlignment = VerticalAlignment.Center;
                grid.RegisterName("ColumnResult", realControl);
            }
        }

        /// <summary>
        /// Builds the card (answer) view. Any earlier "subcontainer" is removed first, and the new
        /// control then registers under that same name.
        /// </summary>
        private  void ShowCardPage(UIElement ppt, UIElement pptError){
            StuAnswerControl realControl = grid.FindName("subcontainer") as StuAnswerControl;
            if (realControl != null)
            {
                grid.Children.Remove(realControl);
            }
            var control = App.GetStuAnswerControl(Model);
            //检查是否有父控件
            if (VisualTreeHelper.GetParent(control) is Panel GridParent)
                GridParent.Children.Remove(control);
            control.Init(this);
            FrameworkElement element = control as FrameworkElement;
            {
                StuAnswerControl newCtrl = element as StuAnswerControl;
                newCtrl.SetBrowserPage(ppt, pptError, Model.Status);
                grid.Children.Add(element);
                // Only the card path asks the control to show student answers, with the value 100.
                control.ShowStudentAns(100);
                element.HorizontalAlignment = HorizontalAlignment.Center;
                element.VerticalAlignment = VerticalAlignment.Center;
                grid.RegisterName("subcontainer", newCtrl);
            }
        }

        public void OnCmdContainerToMaxWindow(CmdMessagePack pack)
        {
            // "hasPull" switches to PULL and broadcasts "allstop" on UPDATE_ANSWERTIME to answer
            // controls, tagged with AnsID.
            if ((pack.msg as string) == "hasPull")
            {
                //answer驱动状态,变为拉
                IsPublish = SubjectStatus.PULL;

                CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(StuAnswerControl), Model.AnsID, "allstop");
                Messenger.Default.Send(msgPack, "UPDATE_ANSWERTIME");
            }
            else if (pack.msg.ToString() == "hasPush")
            {
                // Only INIT moves to PUSH; a window that is already PULL keeps that state.
                if (IsPublish == SubjectStatus.INIT)
                    IsPublish = SubjectStatus.PUSH;
                if (Model.Type == "choicevote") return;
                // Choice-vote items, and windows that already host an answer control, stop here;
                // otherwise the two named browsers are moved out of the grid into a new answer
                // control.
                if (IsExistSubControl()) return;
                ChromiumWebBrowser ppt = Tool.FindBroswerByName(grid, "webBrowser") as ChromiumWebBrowser;
                ChromiumWebBrowser pptError = Tool.FindBroswerByName(grid, "webBrowserError") as ChromiumWebBrowser;
                Tool.RemoveBroswer(grid);
                var control = App.GetStuAnswerControl(Model);
                control.Init(this);
                subRemarking = control;
                FrameworkElement element = subRemarking as FrameworkElement;
                if (element.GetType().Equals(typeof(StuAnswerControl)))
                {
                    StuAnswerControl newCtrl = element as StuAnswerControl;
                    newCtrl.SetBrowserPage(ppt, pptError, Model.Status);
                    grid.Children.Add(element);
                    subRemarking.HorizontalAlignment = HorizontalAlignment.Center;
                    subRemarking.VerticalAlignment = VerticalAlignment.Center;
                    grid.RegisterName("subcontainer", newCtrl);
                }
            }
        }

        /// <summary>
        /// Scans every grid child and reports true when any one of them is an answer control.
        /// </summary>
        private bool IsExistSubControl()
        {
            bool isExist = false;
            for (int i = 0; i < grid.Children.Count; i++)
            {
                StuAnswerControl subControl = grid.Children[i] as StuAnswerControl;
                if (subControl != null)
                    isExist = true;
            }
            return isExist;
        }

        /// <summary>
        /// Teardown without handing back. It asks for the draw group to be shown again, drops the
        /// stored ink for this key so a reopened view starts blank, and removes the answer control,
        /// ending the subject for AnsID. It then tells the course window "close" with Model.ID,
        /// unregisters and closes.
        /// </summary>
        public void CallClose()
        {
            CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), "", "visible");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(msgPack, "HIDEDRAWGROUP");

            string strkey = string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID;
            FendaRio.Common.GlobalDetailShadeMask.ClearByKey(DetailShadeMaskType.PENSONDAL_DETAIL, strkey);
            StuAnswerControl control = grid.FindName("subcontainer") as StuAnswerControl;
            if (control != null)
            {
                control.ClearSelStyle();
                
                grid.Children.Remove(control);
                RbControlManager rbManager = RbControlManager.CreateInstance();
                if (rbManager != null) {
                    rbManager.EndSubject(Model.AnsID);
                }
            }
            msgPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), Model.ID, "close");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(msgPack, "SendFromMaxWindow");
            Messenger.Default.Unregister(this);
            Close();
        }

        public void CallRotate()
        {
        }

        /// <summary>
        /// Prefers the column view over the answer control and passes the current expand value to
        /// it. If neither is found, it logs and returns without touching the bar.
        /// </summary>
        public void CallReturn()
        {
            StuAnswerControl answer = grid.FindName("subcontainer") as StuAnswerControl;
            ColumnResult column = grid.FindName("ColumnResult") as ColumnResult;
            
            if (column != null)            
                column.CallReturnToMainPage(dCurrExpandValue);
            else if (answer != null)
            {
                answer.CallReturnToMainPage(dCurrExpandValue);
                answer.ClearSelStyle();
            }
            else
            {
                logHelper.Fatal(this.GetType(),"找不到ColumnResult或StuAnswerControl", null);
                return;
            }
            // When the bar style is 15727, the progress is hidden, the style becomes 15457 plus
            // EXPAND, and the progress is raised by 84; otherwise the style is set to 15457 only.
            if (controlBar.Styletype == 15727u)
            {
                if (controlBar.progress.Opacity != 0)
                {
                    controlBar.progress.Opacity = 0;
                }
                controlBar.Styletype = 15457u;
                Tool.AddStyleTypeWithSorted(controlBar, StyleType.EXPAND, "01234657");
                controlBar.progress.Margin = new Thickness(0, -84, 0, 0);
            }
            else
                controlBar.Styletype = 15457u;
        }

        /// <summary>
        /// The stored page type, not the child that happens to exist, chooses which view turns the
        /// page. Missing page data or a missing view falls back to button status (false, -1, -1).
        /// </summary>
        public Tuple<bool, int,int> CallPrePage()
        {
            var model = GlobalPaperPenData.GetData(Model.ID);
            if (model != null && model.PageType == PAGE_TYPE.ColumnPage)
            {
                ColumnResult column = grid.FindName("ColumnResult") as ColumnResult;
                if (column != null)
                    return column.CallPreStudent(dCurrExpandValue);
            }
            else if (model != null && model.PageType == PAGE_TYPE.CardPage)
            {
                StuAnswerControl answer = grid.FindName("subcontainer") as StuAnswerControl;
                if (answer != null)
                    return answer.CallPreStudent(dCurrExpandValue);
            }
            else
            {
                logHelper.Fatal(this.GetType(), "找不到ColumnResult或StuAnswerControl", null);
            }
            return Tool.GetLeftRightBtnStatus(false,-1,-1);
        }

        /// <summary>
        /// Mirrors CallPrePage for the next student, with the same page-type choice and the same
        /// fallback.
        /// </summary>
        public Tuple<bool, int, int> CallNextPage()
        {
            var model = GlobalPaperPenData.GetData(Model.ID);
            if (model != null &&  model.PageType == PAGE_TYPE.ColumnPage)
            {
                ColumnResult column = grid.FindName("ColumnResult") as ColumnResult;
                if (column != null)
                    return column.CallNextStudent(dCurrExpandValue);
            }
            else if (model != null && model.PageType == PAGE_TYPE.CardPage)
            {
                StuAnswerControl answer = grid.FindName("subcontainer") as StuAnswerControl;
                if (answer != null)
                    return answer.CallNextStudent(dCurrExpandValue);
            }
            else
            {
                logHelper.Fatal(this.GetType(), "找不到ColumnResult或StuAnswerControl", null);
            }
            return Tool.GetLeftRightBtnStatus(false, -1, -1); 
        }

        /// <summary>
        /// Restores the normal view. It stores the current strokes globally (CallClose clears them
        /// instead) and resets the progress bar. It then pulls the two browsers out of the hosted
        /// child, has the child save its data, removes the child and hands the browsers back
        /// through ReCallMaxWindow.
        /// </summary>
        public void CallMaxWindow()
        {
            CmdMessagePack msgPack = new CmdMessagePack(this.GetType(), typeof(WindowCourse), "", "visible");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(msgPack, "HIDEDRAWGROUP");
            if (m_webbrowser != null)
                FendaRio.Common.GlobalDetailShadeMask.SetData(DetailShadeMaskType.PENSONDAL_DETAIL,
                    string.IsNullOrEmpty(Model.AnsID) ? Model.Key : Model.AnsID, m_webbrowser.Address,
                    windowInkcanvas.Strokes);

            controlBar.progress.bar.Value = 100;
            controlBar.progress.ModifyOpactity();

            if (Model.Status == "1")
            {
                StuAnswerControl control = grid.FindName("subcontainer") as StuAnswerControl;
                control.CallSaveGlobalData();
                control.ClearSelStyle();

                ChromiumWebBrowser ppt = Tool.FindBroswerByName(control.grid, "webBrowser") as ChromiumWebBrowser;
                ChromiumWebBrowser pptError = Tool.FindBroswerByName(control.grid, "webBrowserError") as ChromiumWebBrowser;
                Tool.RemoveBroswer(control.grid);
                grid.Children.Remove(control);
                m_parent.ReCallMaxWindow(Model.Type, ppt, pptError);
            }
            else if (Int32.Parse(Model.Status) >= 2)
            {
                var _pageInfo = GlobalPaperPenData.GetData(Model.ID);
                if (_pageInfo != null && _pageInfo.PageType == PAGE_TYPE.ColumnPage)
                {
                    ColumnResult control = grid.FindName("ColumnResult") as ColumnResult;
                    if (control == null)
                        return;
                    ChromiumWebBrowser ppt = Tool.FindBroswerByName(control.grid, "webBrowser") as ChromiumWebBrowser;
                    ChromiumWebBrowser pptError = Tool.FindBroswerByName(control.grid, "webBrowserError") as ChromiumWebBrowser;
                    control.CallSaveGlobalData();
                    Tool.RemoveBroswer(control.grid);
                    grid.Children.Remove(control);
                    m_parent.ReCallMaxWindow(Model.Type, ppt, pptError);
                }
                else
                {
                    StuAnswerControl control = grid.FindName("subcontainer") as StuAnswerControl;
                    if (control == null)
                        return;
                    ChromiumWebBrowser ppt = Tool.FindBroswerByName(control.grid, "webBrowser") as ChromiumWebBrowser;
                    ChromiumWebBrowser pptError = Tool.FindBroswerByName(control.grid, "webBrowserError") as ChromiumWebBrowser;
                    Tool.RemoveBroswer(control.grid);

                    control.CallSaveGlobalData();

                    // The selection style is kept when the bar style is 111 or 367 and cleared for
                    // any other style.
                    if (controlBar.Styletype != 111u && controlBar.Styletype != 367u)
                    {
                        control.ClearSelStyle();
                    }

                    grid.Children.Remove(control);
                    m_parent.ReCallMaxWindow(Model.Type, ppt, pptError);
                }
            }
            else if (Model.Status == "0")
            {
                ChromiumWebBrowser ppt = Tool.FindBroswerByName(grid, "webBrowser") as ChromiumWebBrowser;
                ChromiumWebBrowser pptError = Tool.FindBroswerByName(grid, "webBrowserError") as ChromiumWebBrowser;
                Tool.RemoveBroswer(grid);
                m_parent.ReCallMaxWindow(Model.Type, ppt, pptError);
            }

            // The parent's bar takes this bar's style minus (StyleType)15617 and copies its
            // left/right button state, so paging continues in the smaller view.
            m_parent.controlBar.Styletype = Tool.RemoveStyleType(controlBar.Styletype, (StyleType)15617);
            var groupt = controlBar.GetLeftRightBtnTuple();
            m_parent.controlBar.ShowLeftRightBtn(ref groupt);
            Messenger.Default.Unregister(this);
            Close();
        }

        public void CallPublish()
        {
            m_parent.CallPublish();
        }

        /// <summary>
        /// Acts only when maxWeb is false. With more than one student the style becomes 15471
        /// unless it is 111 (3 students with style 111 leave it unchanged); with one student or
        /// none it becomes 15461.
        /// </summary>
        public void ChangeBar(bool maxWeb, int nStudentCnt)
        {
            if (!maxWeb)
            {
                if (nStudentCnt > 1)
                {
                    if (controlBar.Styletype != 111u)
                        controlBar.Styletype = 15471u;
                }
                else
                    controlBar.Styletype = 15461u;
            }
        }

        /// <summary>
        /// Runs on any close path; CallClose and CallMaxWindow have already unregistered, and this
        /// also drops the kMaxPaperPenWindow registration.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            WindowManager.UnRegisterWindow(WindowManager.PageType.kMaxPaperPenWindow, true);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 记录屏幕中心坐标。
            this.WindowCenterX = this.canvas.ActualWidth / 2;
            this.WindowCenterY = this.canvas.ActualHeight / 2;

            // 控制条位置设置
            double nBiasInx = 280;
            // The 280 offset shrinks in proportion on screens narrower than 1440; for example,
            // width 1280 gives 280 * 1280 / 1440 ≈ 248.9.
            double width = System.Windows.SystemParameters.PrimaryScreenWidth;
            if (width < 1440) nBiasInx = nBiasInx * width / 1440;
            // Places the bar left of the canvas centre: half the canvas width, minus half the bar
            // width, minus the offset.
            Canvas.SetLeft(this.controlBar, this.canvas.ActualWidth / 2 - this.controlBar.ActualWidth / 2 - nBiasInx);

            // The eraser becomes a 44 by 44 ellipse.
            this.windowInkcanvas.EraserShape = new EllipseStylusShape(44, 44);
        }

        /// <summary>
        /// Returns true when the account-table lookup for the logged-in account returns 0.
        /// </summary>
        private bool FirstScale()
        {
            RetUserInfo userData = App.publicUserData.userInfo;
            SQLiteData sqlData = new SQLiteData();
            sqlData.OpenSQLite("");
            Boolean bFlag = (sqlData.TeacherOper_SelectExistAccountTable(userData.data.userAccount)) == 0;
            if (bFlag)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 增加展开条。
        /// </summary>
        public void AddExpandBar(bool max)
        {

            // With max set, the EXPAND style is added (with a different ordering string when the
            // style is 15471), the progress margin is adjusted for a 64-high or non-340-wide bar,
            // and the value 150 is bound before the progress is hidden. Without max, the margin
            // resets, 100 is bound, the guider is hidden and the EXPAND style is removed. In both
            // cases the bound value becomes dCurrExpandValue.
            ProgressValueViewModel pro = new ProgressValueViewModel();
            if (max)
            {
                if (controlBar.Styletype != 15471u)
                    Tool.AddStyleTypeWithSorted(controlBar, StyleType.EXPAND, "01234657");
                else
                    Tool.AddStyleTypeWithSorted(controlBar, StyleType.EXPAND, "0123456798");
                if (controlBar.ActualHeight == 64)
                {
                    Point pt = controlBar.btnExpandWindow.TranslatePoint(new Point(), controlBar);
                    double offLeft = controlBar.progress.Margin.Left;
                    controlBar.progress.Margin = new Thickness(0, -84, 0, 0);
                }
                if (controlBar.ActualWidth != 340)
                {
                    Point pt = controlBar.btnExpandWindow.TranslatePoint(new Point(), controlBar);
                    double offTop = controlBar.progress.Margin.Top;
                    controlBar.progress.Margin = new Thickness(0, offTop, 0, 0);
                }
                controlBar.progress.Visibility = System.Windows.Visibility.Visible;
                pro.ProValue = 150;
                controlBar.progress.DataContext = pro;
                controlBar.progress.Opacity = 0;
                controlBar.progress.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {

                controlBar.progress.Margin = new Thickness(0, 0, 0, 0);
                pro.ProValue = 100;
                controlBar.progress.DataContext = pro;
                controlBar.progress.ModifyOpactity();
                controlBar.progress.Visibility = System.Windows.Visibility.Collapsed;
                this.guider.Visibility = Visibility.Collapsed;
                if (controlBar.Styletype == 15727u)
                    Tool.RemoveStyleTypeWithSorted(controlBar, StyleType.EXPAND, "0123456789");
                else
                    Tool.RemoveStyleTypeWithSorted(controlBar, StyleType.EXPAND, "0123456");
            }
            dCurrExpandValue = pro.ProValue;
        }

        /// <summary>
        /// Hides the guider and shows the control bar again.
        /// </summary>
        private void closeGuider()
        {
            this.guider.Visibility = System.Windows.Visibility.Collapsed;
            this.controlBar.Visibility = System.Windows.Visibility.Visible;
        }

        public void CallExpandWindow()
        {
            Point pt;
            pt = controlBar.btnExpandWindow.TranslatePoint(new Point(), controlBar);
            // Centres the progress over the expand button; for example, button X 200 and progress
            // width 300 give 200 - (300 - 60) / 2 = 80.
            double offLeft = pt.X - (controlBar.progress.Width - 60) / 2;
            controlBar.tlt.X = offLeft;
            controlBar.progress.show();
        }

        private void WindowInkcanvas_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // The pen cursor is set only when no cursor is set or the cursor is None, so a cursor
            // that is already set is kept.
            if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == System.Windows.Input.Cursors.None)
                windowInkcanvas.Cursor = FendaRio.Common.CursorInfo.GetNowCursor(FendaRio.Common.PenCanvasType.MAXDETAILCOURSE);
        }

        private void WindowInkcanvas_TouchLeave(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Setting None on leave lets the next touch-down restore the pen cursor.
            windowInkcanvas.Cursor = System.Windows.Input.Cursors.None;
        }

        private void WindowInkcanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //鼠标在绘板上抬起后，恢复成Arrow
            windowInkcanvas.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void WindowInkcanvas_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a null or Arrow cursor is replaced, so the Arrow that MouseUp sets turns back
            // into the pen cursor on the next left press.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //鼠标左键按下事件
                if (windowInkcanvas.Cursor == null || windowInkcanvas.Cursor == System.Windows.Input.Cursors.Arrow)
                    windowInkcanvas.Cursor = FendaRio.Common.CursorInfo.GetNowCursor(FendaRio.Common.PenCanvasType.MAXDETAILCOURSE);
            }
        }
    }
}
