/*
 * Drives the login window: account and password login, or QR login polled every two seconds, both
 * ending in GetUserInfo. Each path first calls InitRequest and sends its request asynchronously,
 * then returns to the UI thread with Dispatcher.InvokeAsync. GetUserInfo stores the user, saves
 * the account to the local recent-user table and opens MainViews. qrTimer is the shared state: it
 * runs only while a code is shown, and stopping it keeps late poll results from logging in twice.
 */
using FendaRio.Common;
using FendaRio.Properties;
using FendaRio.Protocol;
using FendaRio.ZhuGe;
using QRCoder;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FendaRio.views
{
    /// <summary>
    /// 登录窗口：账号密码登录或扫码登录，登录后打开主窗口
    /// </summary>
    public partial class LoginView : Window
    {
        /// <summary>
        /// 扫码登录时轮询扫码结果
        /// </summary>
        private DispatcherTimer qrTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        /// <summary>
        /// One loading overlay is reused: ShowLoading puts it into mainGrid and ShowError takes it
        /// out again.
        /// </summary>
        private Loadview loading = new Loadview();

        public LoginView()
        {
            InitializeComponent();
            // The tick handler is attached once here; if the saved login type is 1, the window
            // opens in QR mode and requests a code right away.
            qrTimer.Tick += QrTimer_Tick;
            LoadRecentUsers();
            if (Settings.Default.LastLoginType == 1)
                SwitchMode(true);
        }

        /// <summary>
        /// 每次登录前重新加载公共参数，换账号时不会带上一次的token
        /// </summary>
        private void InitRequest()
        {
            string device = App.publicUserData.deviceToken;
            // The device token is passed twice here and once to PublicResHttpRequest.Init; both
            // clients are re-initialised on every login attempt.
            HttpRequest.Init(App.gIniConfig.sys.url, Settings.Default.APIver, "windows", device, device);
            PublicResHttpRequest.Init(App.gIniConfig.sys.url, Settings.Default.CommonAPIVer, "windows", device);
            // 纸笔作答的笔迹识别云
            if (App.gIniConfig.cloud.url != "")
                quarora.RbtCloud.TRAILS_URL = quarora.RbtCloud.host_url = App.gIniConfig.cloud.url;
            // The cloud user and secret are copied every time, even when the cloud url is empty
            // and RbtCloud keeps its defaults.
            PaperPen.RegObjTool.UserId = App.gIniConfig.cloud.user;
            PaperPen.RegObjTool.UserSecret = App.gIniConfig.cloud.secret;
        }

        private void SwitchMode(bool qr)
        {
            // Switching either way clears the error and stops the poll timer, so a code from the
            // previous mode is no longer polled; only the QR side fetches a new code.
            accountPanel.Visibility = qr ? Visibility.Collapsed : Visibility.Visible;
            qrPanel.Visibility = qr ? Visibility.Visible : Visibility.Collapsed;
            errorText.Text = "";
            // Only set in memory here; within this window it reaches disk through the
            // Settings.Default.Save after a successful login.
            Settings.Default.LastLoginType = qr ? 1 : 0;
            qrTimer.Stop();
            if (qr)
                RequestQRCode();
        }

        private void btnAccountMode_Click(object sender, RoutedEventArgs e)
        {
            SwitchMode(false);
        }

        private void btnQRMode_Click(object sender, RoutedEventArgs e)
        {
            SwitchMode(true);
        }

        #region 最近登录的用户
        private void LoadRecentUsers()
        {
            SQLiteData data = new SQLiteData();
            data.OpenSQLite("");
            // 新建的数据库里没有登录用户表
            data.CreateTable(StoreType.LOGIN_TYPE);
            data.CreateTable(StoreType.DEFAULT_TYPE);
            DataTable table = (DataTable)data.Name_SelectTopTenName();
            data.CloseSQLite();
            // Rows come from Name_SelectTopTenName, and the loop also stops at ten in any case.
            for (int i = 0; i < table.Rows.Count && i < 10; i++)
            {
                DataRow row = table.Rows[i];
                userList.Items.Add(new LoginUserInfoItem(new LoginTeaItemData
                {
                    Name = row["name"].ToString(),
                    PicPath = row["photoPath"].ToString(),
                    Account = row["account"].ToString(),
                    SchoolId = row["schoolId"].ToString(),
                    SchoolName = row["school"].ToString()
                }));
            }
            // The first row pre-fills the account box.
            if (userList.Items.Count > 0)
                txtAccount.Text = ((LoginUserInfoItem)userList.Items[0]).data.Account;
        }

        private void txtAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            // The popup opens only when at least one saved user exists.
            userPopup.IsOpen = userList.Items.Count > 0;
        }

        private void userList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoginUserInfoItem item = userList.SelectedItem as LoginUserInfoItem;
            if (item == null)
                return;
            txtAccount.Text = item.data.Account;
            userPopup.IsOpen = false;
            txtPassword.Focus();
        }
        #endregion

        #region 账号密码登录
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                btnLogin_Click(sender, e);
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The account is trimmed but the password is not, so a password made of spaces is sent
            // as typed.
            if (txtAccount.Text.Trim() == "" || txtPassword.Password == "")
            {
                errorText.Text = "请输入账号和密码";
                return;
            }
            InitRequest();
            ShowLoading("登录中");
            new Login(txtAccount.Text.Trim(), txtPassword.Password).SendAsync((int s, int i, object ret) =>
            {
                // The callback arrives on a worker thread, so all UI work is posted back to the
                // dispatcher.
                Dispatcher.InvokeAsync(() =>
                {
                    // Both codes must be 0 for success; otherwise ShowError shows whatever payload
                    // came back.
                    if (s == 0 && i == 0)
                        GetUserInfo();
                    else
                        ShowError(ret);
                });
            });
        }
        #endregion

        #region 扫码登录
        private void RequestQRCode()
        {
            InitRequest();
            new ProtocolQRCode().SendAsync((int s, int i, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    RetQRCode code = ret as RetQRCode;
                    // Any non-zero code, or a payload that is not RetQRCode, shows the error and
                    // does not start the timer.
                    if (s != 0 || i != 0 || code == null)
                    {
                        ShowError(ret);
                        return;
                    }
                    using (QRCodeGenerator generator = new QRCodeGenerator())
                    {
                        // Encodes code.data.url at error correction level M with 8 pixels per
                        // module, rendered to PNG bytes.
                        byte[] png = new PngByteQRCode(generator.CreateQrCode(code.data.url, QRCodeGenerator.ECCLevel.M)).GetGraphic(8);
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = new MemoryStream(png);
                        image.EndInit();
                        qrImage.Source = image;
                    }
                    qrText.Text = "请使用手机扫码登录";
                    // Polling starts only once a code is on screen.
                    qrTimer.Start();
                });
            });
        }

        private void QrTimer_Tick(object sender, EventArgs e)
        {
            // Each tick sends two independent requests, one asking whether the code was scanned
            // and one asking whether it expired; their callbacks return on worker threads in any
            // order.
            new ProtocolQRToken().SendAsync((int s, int i, object ret) =>
            {
                RetQRToken token = ret as RetQRToken;
                // Scan status "1" starts the login; any other answer waits for the next tick.
                if (s == 0 && i == 0 && token != null && token.data.status == "1")
                    Dispatcher.InvokeAsync(() =>
                    {
                        // 同时发出的两次轮询只处理一次
                        if (!qrTimer.IsEnabled)
                            return;
                        // Stopping first makes every later poll result see IsEnabled false and
                        // return, so GetUserInfo runs once.
                        qrTimer.Stop();
                        ShowLoading("登录中");
                        GetUserInfo();
                    });
            });
            new ProtocolQRCodeLose().SendAsync((int s, int i, object ret) =>
            {
                RetQRCodeLose lose = ret as RetQRCodeLose;
                // Expiry code "1" fetches a new code, but only while polling is still active, so
                // an expiry that arrives after a confirmed scan is ignored.
                if (s == 0 && i == 0 && lose != null && lose.data.code == "1")
                    Dispatcher.InvokeAsync(() =>
                    {
                        if (qrTimer.IsEnabled)
                            RequestQRCode();
                    });
            });
        }
        #endregion

        /// <summary>
        /// 登录成功后取用户信息，保存最近登录的用户，然后打开主窗口
        /// </summary>
        private void GetUserInfo()
        {
            // The avatar download happens in this callback, off the UI thread, before control
            // moves to the dispatcher.
            new UserInfo().SendAsync((int s, int i, object ret) =>
            {
                RetUserInfo info = ret as RetUserInfo;
                string header = "";
                if (s == 0 && i == 0 && info != null)
                {
                    App.publicUserData.userInfo = info;
                    // 下载头像不占界面线程
                    header = SaveHeaderImage(info.data.portraitUrl);
                }
                Dispatcher.InvokeAsync(() =>
                {
                    if (s != 0 || i != 0 || info == null)
                    {
                        ShowError(ret);
                        return;
                    }
                    ZhugeUtil.instance.SetUID(info.data.uid);
                    SQLiteData data = new SQLiteData();
                    data.OpenSQLite("");
                    // Saves name, account, avatar path, school name and school id for the
                    // recent-user list; the avatar path is empty if the download failed.
                    data.Name_FillTable(info.data.realName, info.data.userAccount, header, info.data.school, info.data.school_id);
                    data.Number_FillTable(info.data.userAccount);
                    data.CloseSQLite();
                    // Persists the settings, including the login mode chosen in SwitchMode.
                    Settings.Default.Save();

                    // The main window is shown before this one closes; Close then also runs
                    // Window_Closed, which stops the poll timer.
                    new MainViews().Show();
                    Close();
                });
            });
        }

        /// <summary>
        /// 下载头像并裁成圆形，保存为用户目录下的header.jpg；失败时返回空串
        /// </summary>
        private string SaveHeaderImage(string portraitUrl)
        {
            try
            {
                string dir = Tool.GetUserPath();
                Directory.CreateDirectory(dir);
                // A relative portraitUrl is resolved against the configured server url, and an
                // absolute one is used as it is.
                Uri url = new Uri(new Uri(App.gIniConfig.sys.url), portraitUrl);
                using (WebClient client = new WebClient())
                using (MemoryStream stream = new MemoryStream(client.DownloadData(url)))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(stream))
                {
                    // The image is passed to RadiousPic with a 120 by 120 area and a white colour
                    // and written as header.jpg in the user directory.
                    new RadPic().RadiousPic(dir + "\\header.jpg", img, new System.Drawing.Rectangle(0, 0, 120, 120), new System.Drawing.Size(120, 120), System.Drawing.Color.White, imageIndex.TRANSPARENT_IMAGE);
                }
                // The returned path comes from Tool.GetUserHeaderImage, not from the file name
                // just written.
                return Tool.GetUserHeaderImage();
            }
            catch (Exception ex)
            {
                // Network, decoding and file errors all end here as a logged warning, and login
                // goes on without an avatar.
                logHelper.Warn(GetType(), "头像下载失败", ex);
                return "";
            }
        }

        private void ShowLoading(string text)
        {
            errorText.Text = "";
            loading.loadText.Text = text;
            // A UIElement can sit in a panel only once, so this check lets repeated calls just
            // update the text.
            if (!mainGrid.Children.Contains(loading))
                mainGrid.Children.Add(loading);
        }

        /// <summary>
        /// 错误返回是NormalError，网络错误是字符串
        /// </summary>
        private void ShowError(object ret)
        {
            mainGrid.Children.Remove(loading);
            // Checked in order: a NormalError with Data shows the server message, and a string is
            // shown as is. Anything else, including exception objects from failed requests, falls
            // back to the generic text.
            NormalError error = ret as NormalError;
            if (error != null && error.Data != null)
                errorText.Text = error.Data.error_msg;
            else if (ret is string)
                errorText.Text = (string)ret;
            else
                errorText.Text = "登录失败，请稍后重试";
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops polling so that no ticks send requests after the window has closed.
            qrTimer.Stop();
        }
    }
}
