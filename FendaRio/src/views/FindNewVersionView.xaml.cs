/*
 * Tells the user that a newer version exists and lets them update or dismiss. The constructor
 * reads the version, download URL and force-update flag from the check result. Update starts
 * SetupDownLoader.exe with a single quoted argument made of "1" or "0", then the URL. Dismissing,
 * by either the image or cancel, first calls ForceUpdate. That method closes the window and hands
 * control back to the parent's CheckVersionCallBack when the update is forced, and it records the
 * cancel time when the check was automatic.
 */
using FendaRio.Protocol;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace FendaRio.views {
    /// <summary>
    /// FindNewVersionView.xaml 的交互逻辑
    /// </summary>
    public partial class FindNewVersionView : Window {
        public FindNewVersionView(RetCheckUpdate r, bool autoCheckVersion, MainViews p) {
            InitializeComponent();
            text.Text = "发现翼课堂新版本（V" + r.data.latestversion + "）,建议您更新到最新版本";
            url = r.data.url;
            autoCheck = autoCheckVersion;
            // NeedForceUpdate gives a nullable bool, and a null result is treated as not forced.
            BforceUpdate = r.NeedForceUpdate().HasValue ? r.NeedForceUpdate().Value : false;
            if (BforceUpdate)
                cancel.Content = "取消";
            parent = p;
        }
        private string url = null;
        private bool autoCheck = true;
        private bool BforceUpdate = false;
        private MainViews parent = null;

        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
            ForceUpdate();
            UpdataTime();
            this.Close();
        }
        private void updata_Click(object sender, RoutedEventArgs e) {
            try {
                // For example, a forced update with URL u passes the single argument "1" followed
                // by u, quoted by QuoteArgument.
                Process.Start("SetupDownLoader.exe ", QuoteArgument(((BforceUpdate)?"1":"0")+ url));
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
            this.Close();
        }
        /// <summary>
        /// Wraps arg in double quotes so that a receiver using the standard Windows command-line
        /// rules reads it back as one unchanged argument. Backslashes that come right before a
        /// quote are doubled, and the quote gets one more backslash: a\"b becomes "a\\\"b".
        /// </summary>
        private static string QuoteArgument(string arg) {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote: ab\
            // becomes "ab\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        private void ForceUpdate()
        {
            if(BforceUpdate)
            {
                Close();
                parent.CheckVersionCallBack();
            }


        }

        private void cancel_Click(object sender, RoutedEventArgs e) {
            ForceUpdate();
            UpdataTime();
            this.Close();
        }

        /// <summary>
        /// The time is saved only for automatic checks, so a dialog opened from a manual check
        /// leaves the stored time unchanged.
        /// </summary>
        private void UpdataTime() {
            if (autoCheck) {
                Properties.Settings.Default.LastCancelUpdataTime = System.DateTime.Now;
                Properties.Settings.Default.Save();
            }
        }
    }
}
