/*
 * Plays one clip of a class package in a WPF MediaElement, with a play/pause image, a progress
 * slider, elapsed and total time labels, and a volume panel that can be shown or hidden. Once the
 * media opens, a 100 ms DispatcherTimer keeps the slider and elapsed label in step with the
 * player, while slider moves made by the user seek the player. Starting playback sends
 * MEDIA_STOP_PLAYING through the MVVM Light messenger, and each other registered instance with a
 * different package ID pauses. Unloading stops playback and the timer and drops the subscription.
 */
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.Models;
using FendaRio.ZhuGe;
using FendaRio.ZhuGe.Module;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FendaRio.Controls
{
    public partial class AudioControl : UserControl
    {
        ClassPackageModel context { get; set; }
        /// <summary>
        /// Makes sure the play-audio analytics event is sent only on this control's first play.
        /// </summary>
        private bool isFisrtPlay = true;
        private bool isplay = false;
        private bool isVoiceViewShow = false;
        /// <summary>
        /// Set by player_MediaEnded, which stops the timer; the next play restarts it.
        /// </summary>
        private bool isEnd = false;

        ZGMediaResource evMediaResource = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ZGMediaResource>();

        /// <summary>
        /// Created in player_MediaOpened, so it stays null until the media has opened.
        /// </summary>
        private DispatcherTimer timer = null;        
        // Set while the timer moves the slider, so that move does not seek the player.
        private bool isTick = false;

        /// <summary>
        /// This constructor loads no media and registers no message handler.
        /// </summary>
        public AudioControl() { InitializeComponent(); }

        delegate void deleLoadVoice();

        /// <summary>
        /// Loads the clip's local file; the duration is shown once the media opens (player_MediaOpened).
        /// </summary>
        public AudioControl(Object ctx)
        {
            InitializeComponent();

            // A context of another type becomes null, and the constructor then returns early below
            // without registering for MEDIA_STOP_PLAYING.
            context = ctx as ClassPackageModel;
            this.DataContext = context;            
            
            this.volumeSlider.Value = 20;

            if (context != null && context.LocalPath != null)
            {
                player.Source = new Uri(context.LocalPath, UriKind.Absolute);
                // Play followed at once by Pause starts opening the file while leaving it paused,
                // so MediaOpened can set up the slider before the user presses play.
                player.Play();                
                player.Pause();
            }
            else
            {
                return;
            }

            // The media opens through this (UI) thread's dispatcher, so it is not waited for here;
            // player_MediaOpened shows the duration.
            if (player.NaturalDuration.HasTimeSpan)
            {
                endVoiceText.Text = player.NaturalDuration.TimeSpan.ToString("mm\\:ss");     
            }
            
                   

            // The sender receives its own message too. Comparing IDs keeps the control that just
            // started from pausing itself, and two controls with the same ID do not pause each
            // other.
            Messenger.Default.Register<CmdMessagePack>(this, MesageToken.MEDIA_STOP_PLAYING, pack =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    if (isplay && context != null && pack.id != context.ID)
                    {
                        Pause();
                    }
                });
            });            
        }

        void Pause()
        {            
            player.Pause();                      
            // Swaps the button back to the play icon; with isplay false, the next click starts
            // playback again.
            btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/播放图标_小.png", UriKind.RelativeOrAbsolute));         
            isplay = false;
        }

        private void btnPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isplay)
            {                
                if(isEnd)
                {
                    isEnd = false;
                    timer.Start();
                }
                player.Play();                
                if (isFisrtPlay)
                {
                    isFisrtPlay = false;
                    evMediaResource.EventPlayAudio();
                }
                btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/暂停图标_小.png", UriKind.RelativeOrAbsolute));
                isplay = true;
                CmdMessagePack pack = new CmdMessagePack(this.GetType(), null, context?.ID, null);
                Messenger.Default.Send<CmdMessagePack>(pack, MesageToken.MEDIA_STOP_PLAYING);

               
            }
            else
            {             
                Pause();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            if (!isVoiceViewShow)
            {
                // Hidden keeps the panel's layout space while the panel is not shown.
                voiceView.Visibility = Visibility.Visible;
                isVoiceViewShow = true;
            }
            else
            {
                voiceView.Visibility = Visibility.Hidden;
                isVoiceViewShow = false;
            }
        }
        
        /// <summary>
        /// Stopping keeps the clip from playing on after removal, and the timer from ticking on.
        /// Unregistering drops this control's messenger subscription.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            player.Stop();
            if (timer != null)
                timer.Stop();
            Messenger.Default.Unregister(this);
        }

        //每100ms 关联 Slider 改变
        private void timer_tick(object sender, EventArgs e)
        {
            // Setting the slider raises ValueChanged, which leaves the player alone while isTick
            // is set.
            isTick = true;
            playSlider.Value = player.Position.TotalSeconds;
            isTick = false;
            beginVoiceText.Text = Tool.ParseSecondToTimeString(playSlider.Value);
        }

        //加载元数据成功，获取总时长
        private void player_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider is measured in seconds, so a 95-second clip gives a Maximum of 95 and a
            // formatted total for the label.
            playSlider.Maximum = player.NaturalDuration.TimeSpan.TotalSeconds;            
            endVoiceText.Text = Tool.ParseSecondToTimeString(playSlider.Maximum);
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Tick += timer_tick;
            timer.Start();
            
        }

        //播放完毕
        private void player_MediaEnded(object sender, RoutedEventArgs e)
        {
            isEnd = true;
            btnPlay.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/播放图标_小.png", UriKind.RelativeOrAbsolute));                     
            isplay = false;
            timer.Stop();
            // Setting the slider to 0 while isTick is clear raises ValueChanged, which seeks the
            // player back to the start before Stop runs.
            playSlider.Value = 0;
            beginVoiceText.Text = Tool.ParseSecondToTimeString(playSlider.Value);
            player.Stop();
        }

        //滑动播放进度
        private void playSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A slider change by the user seeks the player; one by the 100 ms timer does not.
            if (!isTick)
                player.Position = TimeSpan.FromSeconds(playSlider.Value);
        }

        
    }    
}
