/*
 * Plays one local video resource with a play/pause button, a seek slider and texts for elapsed and
 * total time. A shared messenger channel keeps only one media item playing at a time. Starting
 * playback broadcasts this resource's ID, and every other registered control that is playing
 * pauses itself. Once the media has opened, a DispatcherTimer copies the playback position into
 * the slider every 0.1 s. When the user moves the slider, the video seeks instead, and the isTick
 * flag tells the two cases apart. Unloading stops playback and the timer and drops the messenger
 * registration.
 */
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FendaRio.Controls
{
    /// <summary>
    /// 视频面板：播放下载到本地的视频（LocalPath）。全屏时 videoGrid 整个移到 ResourcePackgeWindow，
    /// 返回时再放回 grid。
    /// </summary>
    public partial class VideoControl : UserControl
    {
        /// <summary>
        /// Resource being shown. It may be null, in which case no source is set and the timer is
        /// never created.
        /// </summary>
        ClassPackageModel context { get; set; }
        /// <summary>
        /// True while playing. It also decides whether an incoming stop message pauses this
        /// control.
        /// </summary>
        private bool isplay = false;
        /// <summary>
        /// Set when playback reached the end, where the timer was stopped; the next play restarts
        /// the timer.
        /// </summary>
        private bool isEnd = false;
        /// <summary>
        /// 计时器改滑块时不回写播放位置
        /// </summary>
        private bool isTick = false;
        /// <summary>
        /// Created on the first MediaOpened. It stays null if the media never opens, which is why
        /// every use checks for null.
        /// </summary>
        private DispatcherTimer timer = null;

        public VideoControl(ClassPackageModel ctx, ControlContainer parent)
        {
            InitializeComponent();
            context = ctx;
            this.DataContext = context;
            SetParent(parent);

            if (context != null && context.LocalPath != null)
            {
                video.Source = new Uri(context.LocalPath, UriKind.Absolute);
                // 先播放再暂停，打开视频并显示第一帧
                video.Play();
                video.Pause();
            }

            // 其他音视频开始播放时暂停自己
            Messenger.Default.Register<CmdMessagePack>(this, MesageToken.MEDIA_STOP_PLAYING, pack =>
            {
                // The message can be sent from any thread, so the check and the pause run through
                // the dispatcher.
                this.Dispatcher.InvokeAsync(() =>
                {
                    // The sender also receives its own message; comparing IDs keeps the control
                    // that just started from pausing itself.
                    if (isplay && context != null && pack.id != context.ID)
                    {
                        Pause();
                    }
                });
            });
        }

        /// <summary>
        /// 回到课件面板：播放条贴底
        /// </summary>
        public void SetParent(ControlContainer parent)
        {
            playBar.Margin = new Thickness(0);
        }

        /// <summary>
        /// 到全屏窗口：播放条让出窗口底部的工具条
        /// </summary>
        public void SetParent(ResourcePackgeWindow parent)
        {
            // Example: a control bar 60 high gives a bottom margin of 80.
            playBar.Margin = new Thickness(0, 0, 0, parent.controlBar.Height + 20);
        }

        void Pause()
        {
            video.Pause();
            btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/播放图标_小.png", UriKind.RelativeOrAbsolute));
            isplay = false;
        }

        private void btnPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isplay)
            {
                // After the end the timer was stopped, so it is restarted here; the position was
                // already set back to 0 by MediaEnded.
                if (isEnd && timer != null)
                {
                    isEnd = false;
                    timer.Start();
                }
                video.Play();
                btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/暂停图标_小.png", UriKind.RelativeOrAbsolute));
                isplay = true;
                // Broadcast this resource's ID so that every other playing media pauses.
                CmdMessagePack pack = new CmdMessagePack(this.GetType(), null, context.ID, null);
                Messenger.Default.Send<CmdMessagePack>(pack, MesageToken.MEDIA_STOP_PLAYING);
            }
            else
            {
                Pause();
            }
            // 点播放按钮不拖动面板
            e.Handled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            video.Stop();
            if (timer != null)
                timer.Stop();
            Messenger.Default.Unregister(this);
        }

        private void timer_tick(object sender, EventArgs e)
        {
            isTick = true;
            // The slider is set while isTick is true so that playSlider_ValueChanged does not seek
            // back to this position on every tick, which would make playback stutter.
            playSlider.Value = video.Position.TotalSeconds;
            isTick = false;
            beginText.Text = Tool.ParseSecondToTimeString(playSlider.Value);
        }

        private void video_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Without a known duration, the slider range, the end text and the timer are all left
            // unset.
            if (!video.NaturalDuration.HasTimeSpan)
                return;
            playSlider.Maximum = video.NaturalDuration.TimeSpan.TotalSeconds;
            endText.Text = Tool.ParseSecondToTimeString(playSlider.Maximum);
            // MediaOpened can fire more than once; creating the timer only once keeps timer_tick
            // from being attached twice.
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(0.1);
                timer.Tick += timer_tick;
            }
            timer.Start();
        }

        private void video_MediaEnded(object sender, RoutedEventArgs e)
        {
            isEnd = true;
            btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/播放图标_小.png", UriKind.RelativeOrAbsolute));
            isplay = false;
            if (timer != null)
                timer.Stop();
            // isTick is false here, so this also seeks the video to 0 through
            // playSlider_ValueChanged before Stop is called.
            playSlider.Value = 0;
            beginText.Text = Tool.ParseSecondToTimeString(playSlider.Value);
            video.Stop();
        }

        private void playSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only changes made by the user seek. Slider values are in seconds, matching the
            // Maximum taken from NaturalDuration.
            if (!isTick)
                video.Position = TimeSpan.FromSeconds(playSlider.Value);
        }
    }
}
