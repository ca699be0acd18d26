/*
 * Drives one web browser that shows either the class-wide result page or one student's result page
 * for an answer, and keeps the window's left and right buttons in step. After the control is
 * placed, OnFinishAdd shows the class page and asks the server for the student list. Next and
 * previous then walk that list by index. The current index can be saved to GlobalPaperPenData and
 * is restored from there when the list arrives. Every address change goes through ShowURL, which
 * first saves the teacher's ink for the old address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.Protocol;

namespace FendaRio.PaperPen
{
    /// <summary>
    /// 收取完成后的结果页：整页显示全班的作答分布，上一个/下一个逐个显示学生的作答页。
    /// 网页浏览器由打开它的窗口交给它（SetBrowserPage）。
    /// </summary>
    public partial class ColumnResult : UserControl
    {
        private MaxPaperPenResultWindow ParentWindow = null;
        private ClassPackageModel DataPackage = null;
        private RetExamScore m_examScore = null;
        /// <summary>
        /// 正在看的学生，-1表示看的是全班分布
        /// </summary>
        private int nCurrentIndex = -1;
        /// <summary>
        /// Address shown before the current change. ShowURL hands it to SaveHandWrite so that ink
        /// is stored under the page it was drawn on.
        /// </summary>
        private string m_lastAddress = "";

        public ColumnResult(MaxPaperPenResultWindow parent, ClassPackageModel model)
        {
            InitializeComponent();
            ParentWindow = parent;
            DataPackage = model;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// 换上窗口交来的浏览器（正常页、出错页）；页面由调用者随后显示（OnFinishAdd、ShowResultURL）
        /// </summary>
        public void SetBrowserPage(UIElement ppt, UIElement pptError, string status)
        {
            // Removes everything first, so the grid only ever holds the last two browsers passed
            // in; ShowURL finds the browser by name among them.
            grid.Children.RemoveRange(0, grid.Children.Count);
            grid.Children.Add(ppt);
            grid.Children.Add(pptError);
        }

        /// <summary>
        /// 放进窗口后：显示全班分布，取回学生名单供逐个查看
        /// </summary>
        public void OnFinishAdd(object obj)
        {
            ShowResultURL(DataPackage.AnsID);
            GotStudentAns();
        }

        public void ShowResultURL(string publishid, double zoom = 100)
        {
            ShowURL(UrlList.GetH5Result(publishid, (int)zoom));
        }

        /// <summary>
        /// 取回学生的成绩名单；上次正在看某个学生时接着显示他
        /// </summary>
        public void GotStudentAns()
        {
            ProtocolExeScore t = new ProtocolExeScore(DataPackage.AnsID, DataPackage.ClassbagID, DataPackage.Type);
            t.SendAsync((int s, int i, object ret) =>
            {
                // On any other reply m_examScore stays as it was. While it is null, next and
                // previous return the disabled state.
                if (s == 0 && i == 0)
                {
                    // The reply is handled on the dispatcher because it updates fields and the
                    // window's control bar.
                    Dispatcher.InvokeAsync(() =>
                    {
                        m_examScore = ret as RetExamScore;
                        var md = GlobalPaperPenData.GetData(DataPackage.ID);
                        // A saved index is reused only if it was saved from this column page and
                        // is not the marker 0xfffffff, which CallSaveGlobalData writes for the
                        // class view.
                        nCurrentIndex = (md != null && md.PageType == PAGE_TYPE.ColumnPage && md.CurrentIndex != 0xfffffff) ? md.CurrentIndex : -1;
                        int count = m_examScore.data.list.Count;
                        ParentWindow.ChangeBar(false, count);
                        // If a student was being viewed, that student's page is shown again and
                        // its button state is used; otherwise the state is built for the class
                        // view with index -1.
                        var tuple = nCurrentIndex >= 0 ? ShowStudent(100) : Tool.GetLeftRightBtnStatus(true, nCurrentIndex, count);
                        ParentWindow.controlBar.ShowLeftRightBtn(ref tuple);
                    });
                }
            });
        }

        /// <summary>
        /// 回到全班分布
        /// </summary>
        public void CallReturnToMainPage(double zoom = 100)
        {
            nCurrentIndex = -1;
            ShowResultURL(DataPackage.AnsID, zoom);
        }

        public Tuple<bool, int, int> CallNextStudent(double zoom = 100)
        {
            // Example with 3 students: starting from -1, the calls show indexes 0, 1 and 2. At
            // index 2 the check 3 >= 3 holds, so the index stays and the disabled state is
            // returned.
            if (m_examScore == null || nCurrentIndex + 1 >= m_examScore.data.list.Count)
                return Tool.GetLeftRightBtnStatus(false, -1, -1);
            nCurrentIndex++;
            return ShowStudent(zoom);
        }

        public Tuple<bool, int, int> CallPreStudent(double zoom = 100)
        {
            // From the class view (-1) or the first student (0) there is no previous student;
            // CallReturnToMainPage is what goes back to the class view.
            if (m_examScore == null || nCurrentIndex - 1 < 0)
                return Tool.GetLeftRightBtnStatus(false, -1, -1);
            nCurrentIndex--;
            return ShowStudent(zoom);
        }

        private Tuple<bool, int, int> ShowStudent(double zoom)
        {
            // Builds the student page address from the answer ID and this student's uid, then
            // reports the button state for this position in the list.
            string uid = m_examScore.data.list[nCurrentIndex].uid;
            ShowURL(UrlList.GetH5StudentResult(DataPackage.AnsID, uid, zoom));
            return Tool.GetLeftRightBtnStatus(true, nCurrentIndex, m_examScore.data.list.Count);
        }

        /// <summary>
        /// 保存正在看的学生，下次打开时接着看
        /// </summary>
        public void CallSaveGlobalData()
        {
            if (m_examScore == null) return;
            // The class view (-1) is stored as 0xfffffff, so GotStudentAns can tell it apart from
            // student 0.
            var curdata = new PaperPenMetaData(m_examScore, nCurrentIndex < 0 ? 0xfffffff : nCurrentIndex);
            curdata.PageType = PAGE_TYPE.ColumnPage;
            GlobalPaperPenData.SetData(DataPackage.ID, curdata);
        }

        /// <summary>
        /// 网页换地址前先按旧地址保存老师在页面上的笔迹
        /// </summary>
        private void ShowURL(string url)
        {
            Dispatcher.InvokeAsync(() =>
            {
                var webBrowser = (CefSharp.Wpf.ChromiumWebBrowser)Tool.FindBroswerByName(grid, "webBrowser");
                if (webBrowser == null) return;
                webBrowser.Address = url;
                // Called after the new address is set but before m_lastAddress moves on, so it
                // receives both the old and the new address.
                ShadeMaskTool.SaveHandWrite(DataPackage.AnsID, m_lastAddress, url, ref ParentWindow.windowInkcanvas);
                m_lastAddress = url;
            });
        }
    }
}
