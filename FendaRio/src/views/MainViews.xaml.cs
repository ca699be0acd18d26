/*
 * Home screen for the logged-in teacher. It fills the class list and a paged package list from
 * asynchronous protocol requests, and it starts a class once one of each is selected. It also
 * checks for a newer client version. Every request callback hops back to the UI thread with
 * Dispatcher.InvokeAsync before it touches any control. Beginning a class fills App.Course, builds
 * the course window and switches to it through WindowManager. The version check runs on load and
 * again whenever a "CHECKUPDATEPACKAGE" string message arrives. Closing this window shuts the
 * whole application down.
 */
using FendaRio.Common;
using FendaRio.Properties;
using FendaRio.Protocol;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FendaRio.views
{
    /// <summary>
    /// 主窗口：选择班级和课程包后上课，并检查新版本
    /// </summary>
    public partial class MainViews : Window
    {
        /// <summary>
        /// Only a successful package response updates this and totalPage, and prev/next paging
        /// steps from this value.
        /// </summary>
        private int currentPage = 1;
        private int totalPage = 1;
        /// <summary>
        /// One overlay instance is reused for every begin-class request; it is added to mainGrid
        /// while the request runs and removed when the callback arrives.
        /// </summary>
        private Loadview loading = new Loadview();
        /// <summary>
        /// Stays true while an update request is in flight, so overlapping triggers (load plus the
        /// message) send only one request.
        /// </summary>
        private bool checkingVersion = false;

        public MainViews()
        {
            InitializeComponent();
            WindowManager.RegisterWindow(WindowManager.PageType.kMainWindow, this);
            userName.Text = App.publicUserData.userInfo.data.realName + "  " + App.publicUserData.userInfo.data.school;
            // The message body is ignored; any message on this token starts an automatic check on
            // the UI thread.
            Messenger.Default.Register<string>(this, "CHECKUPDATEPACKAGE", msg => Dispatcher.InvokeAsync(() => CheckVersion(true)));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadClasses();
            LoadPackages(1);
            CheckVersion(true);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            // This is the application's root window, so closing it ends the process even if other
            // windows are still open.
            Application.Current.Shutdown();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LoadClasses()
        {
            new Classlist().SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    RetClasslist list = ret as RetClasslist;
                    // Success needs three things: both status codes are zero and the result is a
                    // RetClasslist; anything else goes to ShowError.
                    if (s == 0 && i == 0 && list != null)
                        classList.ItemsSource = list.data;
                    else
                        ShowError(ret);
                });
            });
        }

        private void LoadPackages(int page)
        {
            new ProtocolGetClassPackageList(page).SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    RetPackageList list = ret as RetPackageList;
                    // An ERROR_NO_DATA result empties the list but keeps currentPage and
                    // totalPage, so the paging buttons below still reflect the last page that
                    // loaded.
                    if (s == 0 && i == ErrorCode.ERROR_NO_DATA)
                    {
                        // 没有这一页
                        packageList.ItemsSource = null;
                        pageText.Text = "";
                    }
                    else if (s == 0 && i == 0 && list != null)
                    {
                        // The server sends page numbers as strings, so they are parsed here.
                        currentPage = int.Parse(list.data.page.currentPage);
                        totalPage = int.Parse(list.data.page.totalPage);
                        packageList.ItemsSource = list.data.data;
                        pageText.Text = currentPage + "/" + totalPage;
                    }
                    else
                        ShowError(ret);
                    // The button states are recomputed after every branch. For example, with page
                    // 1 of 3, prev is disabled and next is enabled; on page 3 of 3 only prev is
                    // enabled.
                    btnPrev.IsEnabled = currentPage > 1;
                    btnNext.IsEnabled = currentPage < totalPage;
                });
            });
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            LoadPackages(currentPage - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            LoadPackages(currentPage + 1);
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Starting a class needs both a class and a package, so either list's selection change
            // re-evaluates the button.
            btnBegin.IsEnabled = classList.SelectedItem != null && packageList.SelectedItem != null;
        }

        /// <summary>
        /// 上课：课程信息存入App.Course，打开上课窗口
        /// </summary>
        private void btnBegin_Click(object sender, RoutedEventArgs e)
        {
            RetClasslist.ClassInfo cls = (RetClasslist.ClassInfo)classList.SelectedItem;
            Package package = (Package)packageList.SelectedItem;
            // Disabling the button stops a second begin request while one is pending; the callback
            // re-enables it whatever the outcome.
            btnBegin.IsEnabled = false;
            loading.loadText.Text = "加载中";
            mainGrid.Children.Add(loading);
            // Spanning three rows and two columns lets the loading overlay cover the whole grid.
            Grid.SetRowSpan(loading, 3);
            Grid.SetColumnSpan(loading, 2);
            new ProtocolBeginClass(cls.id, package.id).SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    mainGrid.Children.Remove(loading);
                    btnBegin.IsEnabled = true;
                    RetBeginClass begin = ret as RetBeginClass;
                    if (s != 0 || i != 0 || begin == null)
                    {
                        ShowError(ret);
                        return;
                    }
                    // App.Course must be filled before WindowCourse is constructed, because that
                    // window reads App.Course in its field initializer and constructor.
                    App.ClassId = begin.data.classId;
                    App.Course.ClassID = begin.data.classId;
                    App.Course.ClassBagid = begin.data.classBag;
                    App.Course.PackType = package.package;
                    App.Course.IsExistFlagReward = false;
                    // The instance is not kept here; its constructor registers it as
                    // kCourseWindow, and PageToWindow then switches to that registered window.
                    new WindowCourse(begin);
                    WindowManager.PageToWindow(this, WindowManager.PageType.kCourseWindow);
                });
            });
        }

        #region 检查新版本
        /// <summary>
        /// 发现新版本时提示更新；自动检查时，非强制更新当天取消过就不再提示
        /// </summary>
        private void CheckVersion(bool autoCheck)
        {
            // An update dialog that is already open also blocks a new check, so the dialog is
            // never shown twice.
            if (checkingVersion || Application.Current.Windows.OfType<FindNewVersionView>().Any())
                return;
            checkingVersion = true;
            new ProtocolCheckUpdate().SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    // The flag is cleared first, so every return path below leaves later checks
                    // free to run.
                    checkingVersion = false;
                    RetCheckUpdate update = ret as RetCheckUpdate;
                    if (s != 0 || i != 0 || update == null || update.data.latestversion == Settings.Default.CurrentVersion)
                        return;
                    // Comparing with true means any result other than true counts as an optional
                    // update.
                    bool force = update.NeedForceUpdate() == true;
                    // For example, if an optional update was cancelled earlier today, automatic
                    // checks stay silent until the date changes; a forced update is always shown.
                    if (!force && autoCheck && Settings.Default.LastCancelUpdataTime.Date == DateTime.Now.Date)
                        return;
                    FindNewVersionView view = new FindNewVersionView(update, autoCheck, this);
                    view.Owner = this;
                    view.Show();
                });
            });
        }

        /// <summary>
        /// 强制更新时没有更新就关闭了提示，程序不能继续使用
        /// </summary>
        public void CheckVersionCallBack()
        {
            Application.Current.Shutdown();
        }
        #endregion

        private void ShowError(object ret)
        {
            // A NormalError shows its error_msg and a string is shown as is; any other result
            // leaves errorText unchanged.
            NormalError error = ret as NormalError;
            if (error != null && error.Data != null)
                errorText.Text = error.Data.error_msg;
            else if (ret is string)
                errorText.Text = (string)ret;
        }
    }
}
