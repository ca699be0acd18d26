/*
 * Backs one list entry for a course-package item. Init reads the ClassPackageModel in DataContext,
 * picks a thumbnail by item type, sets the status text and IsPublish, records the item ID and
 * shortens long media names. Thumbnails for ppt and video items are fetched on a background task
 * into the user folder and applied through UpdateThumbnail on the dispatcher. DownLoadResource
 * copies audio or video files into the same folder through a .tmp file, showing progress and
 * clearing CanDrag until the file is in place. Status changes also arrive as messenger messages
 * matched against strID, so they only take effect once Init has set it.
 */
using Aliyun.OSS;
using FendaRio.Common;
using FendaRio.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FendaRio.Controls
{
    /// <summary>
    /// ListDefaultItem.xaml 的交互逻辑
    /// </summary>
    public partial class ListDefaultItem : UserControl
    {

        /// <summary>
        /// Cleared while an audio or video file has no Url or is still downloading, and set again
        /// once the local file exists.
        /// </summary>
        public bool CanDrag { set; get; }

        /// <summary>
        /// Set by Init from the model's ID, and messenger packs whose id differs are ignored.
        /// </summary>
        public string strID { set; get; }
        /// <summary>
        /// Null until a status is known, true while in progress and false once completed.
        /// </summary>
        public bool? IsPublish { set; get; }
        public ListDefaultItem()
        {
            InitializeComponent();
            IsPublish = null;
            CanDrag = true;
            // Messages arrive on whatever thread sends them, so the handler is posted to the
            // dispatcher before it touches status.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<CmdMessagePack>(this, "CmdContainerToMaxWindow",
                new Action<CmdMessagePack>(pack=> {

                    Dispatcher.InvokeAsync(()=>OnCmdContainerToMaxWindow(pack));
                }));
        }
        /// <summary>
        /// Removes every messenger registration held for this instance when the object is
        /// finalized.
        /// </summary>
        ~ListDefaultItem()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }
        public void OnCmdContainerToMaxWindow(CmdMessagePack pack)
        {

            // Every entry receives every broadcast, so only the one whose strID matches reacts.
            if (strID != pack.id) return;
            // msg is compared as a string, so any other value or a non-string leaves IsPublish and
            // the text unchanged.
            if ("hasPull" == pack.msg as string) {
                IsPublish = false;
                status.Text = "已完成";
            }
            else if ("hasPush" == pack.msg as string) {
                IsPublish = true;
                status.Text = "进行中";
            }
        }
        /// <summary>
        /// Does nothing when DataContext is null; the model's Type decides the thumbnail and its
        /// Status decides the state text.
        /// </summary>
        public void Init() {
            if (this.DataContext != null)
            {
                ClassPackageModel cpm = this.DataContext as ClassPackageModel;
                if (cpm.Type != null) {
                    switch (cpm.Type) {
                        case "audio":
                            image.Source = new BitmapImage(new Uri("/Res/images/Course/音频背景_列表.png", UriKind.Relative));
                            // An audio or video entry without a Url cannot be dragged.
                            CanDrag = (!String.IsNullOrEmpty(cpm.Url));
                            break;
                        case "link":
                            image.Source = new BitmapImage(new Uri("/Res/images/Course/链接背景_列表.png", UriKind.Relative));
                            break;
                        case "video":
                            CanDrag = (!String.IsNullOrEmpty(cpm.Url));
                            // Video thumbnails come from the model's Thumbnail URL, not from Url.
                            GetVideoImage(cpm.Thumbnail, this);
                            break;
                        case "sys":
                            image.Source = new BitmapImage(new Uri("/Res/images/Course/翼课习题配图_列表.png", UriKind.Relative));
                            break;
                        case "choicevote":
                            image.Source = new BitmapImage(new Uri("/Res/images/Course/自定义投票配图__列表.png", UriKind.Relative));
                            break;
                        case "choice":
                        case "fillblank":
                        case "spell":
                        case "multichoice":
                        case "scantron":
                        case "ans":
                            image.Source = new BitmapImage(new Uri("/Res/images/Course/自定义习题配图_列表.png", UriKind.Relative));
                            break;
                        case "ppt":
                            // Slide decks derive their thumbnail from the resource Url itself.
                            GetPPTImage(cpm.Url, this);
                            break;
                        // Unknown types leave image.Source unchanged.
                        default:
                            break;
                    }

                }
                // Status "1" means in progress, and a numeric value of 2 or more means completed.
                // Any other number leaves the text and IsPublish as they were.
                if (cpm.Status == "1")
                {
                    status.Text = "进行中";
                    IsPublish = true;
                }
                else if (Int32.Parse(cpm.Status) >= 2)
                {
                    status.Text = "已完成";
                    IsPublish = false;
                }
                strID = cpm.ID;
                // The name is replaced in the model itself, so anything bound to Name shows the
                // shortened form.
                cpm.Name = ItemName(cpm.Type, cpm.Name);
            }
        }

        /// <summary>
        /// Uses a png already cached in the user folder when present. Otherwise it downloads one on
        /// a background task and applies it in UpdateThumbnail, but only if the task ran to
        /// completion.
        /// </summary>
        private void GetPPTImage(string Url,ListDefaultItem item)
        {
            string strPath = Tool.GetUserPath();
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            // The file name is the last '/' segment cut at its first dot plus .png, so a final
            // segment lesson.pptx gives lesson.png.
            string imageName =strPath + "\\"+ GetPPTImageName(Url);
            if (File.Exists(imageName))
            {
                item.image.Source = new BitmapImage(new Uri(imageName, UriKind.Absolute));
            }
            else
            {
                // info=1& is inserted right before the first occurrence of furl, so ...?furl=x
                // becomes ...?info=1&furl=x.
                int index = Url.IndexOf("furl");
                Url = Url.Insert(index, "info=1&");
                Task task = new Task(() => {
                    DownLoader.runSync(Url, imageName);
                });
                task.Start();
                // The anonymous object carries the target path and the item into the continuation,
                // which reads them back dynamically.
                task.ContinueWith(UpdateThumbnail,new { imageName = imageName,item=item}, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }
        /// <summary>
        /// Hides the image and shows the progress grid, then downloads the thumbnail without
        /// checking for a cached copy.
        /// </summary>
        private void GetVideoImage(string Url, ListDefaultItem item)
        {
            progressBar.Value = 0;
            image.Visibility = System.Windows.Visibility.Hidden;
            progressGrid.Visibility = Visibility.Visible;

            string strPath = Tool.GetUserPath();
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            string imageName = strPath + "\\" + GetPPTImageName(Url);
            Task task = new Task(() => {
                DownLoader.runSync(Url, imageName);
            });
            task.Start();
            task.ContinueWith(UpdateThumbnail, new { imageName = imageName, item = item }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
        /// <summary>
        /// Returns the input when it is null or empty. It returns an empty string after logging
        /// when anything throws, such as a final segment with no dot.
        /// </summary>
        private string GetPPTImageName(string ppturl)
        {
            string strImage = "";
            try
            {
                if (String.IsNullOrEmpty(ppturl))
                    return ppturl;
                var spit = ppturl.Split('/');
                var files = spit.Last();
                var n = files.IndexOf(".");
                strImage = files.Substring(0, n) + ".png";
            }
            catch (Exception ex)
            {
                logHelper.Error(this.GetType(), "", ex);
            }
            return strImage;
        }
        /// <summary>
        /// Runs on the continuation's thread, so the model update and image load are posted to the
        /// dispatcher, and a load failure is logged rather than thrown.
        /// </summary>
        private void UpdateThumbnail(Task t, object o)
        {
            dynamic tmpObj = o;
            string imageName = tmpObj.imageName;
            ListDefaultItem item = tmpObj.item;
            this.Dispatcher.InvokeAsync(() => {
                ClassPackageModel classPackage = this.DataContext as ClassPackageModel;
                // Records the local thumbnail path on the bound model.
                classPackage.ThumbnailSavePath = imageName;
                try
                {
                    item.image.Source = new BitmapImage(new Uri(imageName, UriKind.Absolute));
                }
                catch (Exception ex)
                {
                    logHelper.Error((this).GetType(), "缺失图片：" + imageName, ex);
                }
            });
        }
       
       

        /// <summary>
        /// 定义名称最大长度
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string ItemName(string type, string name)
        {
            // Only audio, video and ppt names are shortened, and a throwaway ListDefaultItem
            // supplies the title element's font and width for measuring at size 14.
            string doName = " ";
            ListDefaultItem listDefaultItem = new ListDefaultItem();
            if (type == "audio" || type == "video" || type == "ppt")
            {
                FormattedText nameText = new FormattedText(name, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(listDefaultItem.title.FontFamily, listDefaultItem.title.FontStyle, listDefaultItem.title.FontWeight, listDefaultItem.title.FontStretch), 14, new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)));
                // Runs only when the full name is wider than title.Width plus one. Each pass
                // measures the candidate built in the previous pass, then builds the next one from
                // the first i characters, an ellipsis and the text from the last dot. For example,
                // introduction_grammar.mp4 at i = 10 gives introducti....mp4.
                if (listDefaultItem.title.Width + 1 < nameText.Width)
                {
                    for (int i = 10; i < name.Length; i++)
                    {
                        FormattedText candidateText = new FormattedText(doName, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(listDefaultItem.title.FontFamily, listDefaultItem.title.FontStyle, listDefaultItem.title.FontWeight, listDefaultItem.title.FontStretch), 14, new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)));
                        if (candidateText.Width > 200)
                        {
                            break;
                        }
                        doName = name.Substring(0, i) + "..." + name.Substring(name.LastIndexOf('.'));
                    }
                }
                else
                    doName = name;
            }
            else
            {
                doName = name;
            }
            return doName;
        }
        /// <summary>
        /// For audio and video items, copies the remote file into the user folder on a thread-pool
        /// task and stores its path in LocalPath. Other types and a null DataContext do nothing.
        /// </summary>
        public void DownLoadResource()
        {
            if (this.DataContext == null) return;
            var item = this.DataContext as ClassPackageModel;
            if (item.Type == "audio" || item.Type == "video")
            {
                Action action = new Action(() => {
                    if (String.IsNullOrEmpty(item.Url))
                    {
                        logHelper.Error(this.GetType(),item.ID + "资源的URL为空");
                        return;
                    }
                    try
                    {
                        this.CanDrag = false;
                        var uri = new Uri(item.Url);
                        // The bucket is the first label of the host and the key is the path
                        // without leading slashes, so a host whose first label is b with path
                        // /a/c.mp3 gives bucket b and key a/c.mp3.
                        string[] strHostArray = uri.Host.Split('.');
                        string strBucket = strHostArray[0];
                        string strKey = uri.LocalPath.TrimStart(new char[] { '/' });
                        string strLocalSavePath = Tool.GetUserPath() + "/" + Path.GetFileName(item.Url);
                        // Downloads land in the .tmp file and are renamed only when finished, so
                        // an existing final file is taken as a complete earlier download.
                        string TmpstrLocalSavePath = strLocalSavePath + ".tmp";
                        // An existing file is reused, and the entry becomes draggable again
                        // without downloading.
                        if (File.Exists(strLocalSavePath))
                        {
                            if (item != null)
                            {
                                item.LocalPath = strLocalSavePath;
                                Dispatcher.InvokeAsync(() =>
                                {
                                    this.image.Visibility = System.Windows.Visibility.Visible;
                                    this.progressGrid.Visibility = System.Windows.Visibility.Collapsed;
                                    this.CanDrag = true;
                                });
                            }
                            return;
                        }
                        OSSManager.GetFileFromOSS(strBucket, strKey, TmpstrLocalSavePath, (sender, arg) =>
                        {
                            // Percent is integer math, so 5242880 of 20971520 bytes gives 25.
                            int nPercent = Convert.ToInt32((arg.TransferredBytes * 100) / arg.TotalBytes);
                            string strByteRead = (arg.TransferredBytes / 1024 / 1024).ToString();
                            string strTotalLength = (arg.TotalBytes / 1024 / 1024).ToString();
                            Dispatcher.InvokeAsync(() =>
                            {
                                progressBar.Value = nPercent;
                                progressText.Text = nPercent.ToString()+"%";
                            });
                        }, new OSSManager.FinishCallback(()=> {
                            // On finish the .tmp file is renamed to the final name. LocalPath and
                            // CanDrag are restored only when that name then exists, and otherwise
                            // the missing file is logged.
                            if (File.Exists(TmpstrLocalSavePath))
                            {
                                File.Move(TmpstrLocalSavePath, strLocalSavePath);
                                if (File.Exists(strLocalSavePath))
                                {
                                    if (item != null)
                                    {
                                        item.LocalPath = strLocalSavePath;
                                        Dispatcher.InvokeAsync(() =>
                                        {
                                            this.image.Visibility = System.Windows.Visibility.Visible;
                                            this.progressGrid.Visibility = System.Windows.Visibility.Collapsed;
                                            this.CanDrag = true;
                                        });
                                    }
                                }
                                else
                                {
                                    logHelper.Error(this.GetType(), strLocalSavePath + "该文件不存在");
                                }
                            }
                        else
                            logHelper.Error(this.GetType(), TmpstrLocalSavePath + "该文件不存在");
                        }));
                    }
                    catch (Exception ex) {

                        // Exceptions raised in this block are logged and reported in a message
                        // box, both on the dispatcher.
                        Dispatcher.InvokeAsync((()=> {
                            logHelper.Error(this.GetType(),item.ID + "资源的URL出错：" + item.Url,ex);
                            views.WelnetorMessageBox.ShowMessage("数据下载异常！", "确认", "取消");
                        }));
                    }
                });
                // The whole download runs off the UI thread, and every UI change inside it goes
                // through Dispatcher.InvokeAsync.
                Task.Run(action);
            }
        }

    }
}
