/*
 * Wraps a media player element in a user control with a play/pause toggle, stop, mute, a progress
 * slider and a volume slider. Setting the bindable Source path checks the file on disk, updates
 * SourceExists and loads the path into the player. A one-second dispatcher timer copies the
 * player's duration and position into the progress slider, except while the user drags it. The
 * slider's value drives the elapsed-time label. Play, pause and stop, including stop at media end,
 * raise PlayMedia, PauseMedia or StopMedia with the loaded file path and the control's Tag, and
 * play first raises the application's headset request.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;


namespace WinClient.UserControls
{
    /// <summary>
    /// Carries the local path of the loaded media and the raising control's Tag, so one handler can
    /// tell several player instances apart.
    /// </summary>
    public class AllInOneMediaPlayerEventArgs : EventArgs
    {
        public string Filepath { get; set; }
        public object Tag { get; set; }
    }

    public partial class AllInOneMediaPlayer : UserControl, INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The default is an empty string, so the change callback does not run until a path is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(AllInOneMediaPlayer), new PropertyMetadata("", SourcePropertyChanged));

        public event AllInOneMediaPlayerEventHandler PlayMedia;
        public event AllInOneMediaPlayerEventHandler StopMedia;
        public event AllInOneMediaPlayerEventHandler PauseMedia;

        /// <summary>
        /// True between DragStarted and DragCompleted of the progress slider; while it is set,
        /// timer_Tick leaves the slider alone so the thumb does not jump back under the pointer.
        /// </summary>
        private bool _userIsDraggingSlider = false;
        /// <summary>
        /// Reads mePlayer.Source.LocalPath, so it relies on a loaded source; btnPlay_Click returns
        /// early on a null Source before reaching the play and pause paths.
        /// </summary>
        private void HandlePlayMedia()
        {
            if (PlayMedia != null)
            {
                AllInOneMediaPlayerEventArgs args = new AllInOneMediaPlayerEventArgs();
                args.Filepath = mePlayer.Source.LocalPath;
                args.Tag = this.Tag;
                PlayMedia(this, args);
            }
        }
        private void HandleStopMedia()
        {
            if (StopMedia != null)
            {
                AllInOneMediaPlayerEventArgs args = new AllInOneMediaPlayerEventArgs();
                args.Filepath = mePlayer.Source.LocalPath;
                args.Tag = this.Tag;
                StopMedia(this, args);
            }
        }
        private void HandlePauseMedia()
        {
            if (PauseMedia != null)
            {
                AllInOneMediaPlayerEventArgs args = new AllInOneMediaPlayerEventArgs();
                args.Filepath = mePlayer.Source.LocalPath;
                args.Tag = this.Tag;
                PauseMedia(this, args);
            }
        }

        /// <summary>
        /// Starts true so the first click on the play button plays rather than pauses; Stop resets
        /// it to true.
        /// </summary>
        private bool _mediaPlayerIsPaused = true;
        private bool _sourceExists = true;

        public AllInOneMediaPlayer()
        {
            InitializeComponent();

            // The timer starts here and again on every Loaded, and stops on Unloaded, so a control
            // removed from and re-added to the tree resumes updating the slider.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
            Loaded += (s, e) => timer.Start();
            Unloaded += (s, e) => timer.Stop();
        }


        void timer_Tick(object sender, EventArgs e)
        {
            if (mePlayer.Source != null)
            {
                // NaturalDuration has no time span until the media is opened. Example: for
                // 90-second media at 30 seconds the slider gets Maximum 90 and Value 30, which
                // makes sliProgress_ValueChanged show 00:00:30.
                if (mePlayer.NaturalDuration.HasTimeSpan && !_userIsDraggingSlider)
                {
                    sliProgress.Minimum = 0;
                    sliProgress.Maximum = mePlayer.NaturalDuration.TimeSpan.TotalSeconds;
                    sliProgress.Value = mePlayer.Position.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// A natural end goes through the same Stop path as the stop button, so StopMedia is raised
        /// here too.
        /// </summary>
        private void mePlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            Stop();
        }


        #region play, pause, stop, mute, seek
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (mePlayer.Source == null)
            {
                log.Error("Source ist null");
                return;
            }

            // The paused flag chooses the direction of the toggle; the headset request is raised
            // only on the play branch, before playback starts.
            if (_mediaPlayerIsPaused)
            {
                ApplicationBaseX.Instance().EVENTS.RaiseRequestHeadset();

                mePlayer.Visibility = Visibility.Visible;
                mePlayer.Play();
                _mediaPlayerIsPaused = false;
                playIcon.Text = "\uE769";
                HandlePlayMedia();
            }
            else
            {
                mePlayer.Pause();
                _mediaPlayerIsPaused = true;
                playIcon.Text = "\uE768";
                HandlePauseMedia();
            }
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            if (mePlayer.IsMuted)
            {
                mePlayer.IsMuted = false;
                muteIcon.Text = "\uE767";
            }
            else
            {
                mePlayer.IsMuted = true;
                muteIcon.Text = "\uE74F";
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }
        /// <summary>
        /// Close releases the loaded media and the element stays hidden until btnPlay_Click shows
        /// it again; setting the slider to 0 also resets the label to 00:00:00 through
        /// sliProgress_ValueChanged.
        /// </summary>
        private void Stop()
        {
            mePlayer.Close();
            mePlayer.Visibility = Visibility.Hidden;
            sliProgress.Value = 0;
            playIcon.Text = "\uE768";
            _mediaPlayerIsPaused = true;

            HandleStopMedia();
        }


        private void sliProgress_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _userIsDraggingSlider = true;
        }

        /// <summary>
        /// Seeking happens only when the drag ends, so the player is not repositioned for every
        /// intermediate slider value.
        /// </summary>
        private void sliProgress_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            _userIsDraggingSlider = false;
            mePlayer.Position = TimeSpan.FromSeconds(sliProgress.Value);
        }

        private void sliProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The hh specifier shows the hours component, so 3725 seconds appears as 01:02:05.
            lblProgressStatus.Text = TimeSpan.FromSeconds(sliProgress.Value).ToString(@"hh\:mm\:ss");
        }

        private void sliVolume_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

        }

        /// <summary>
        /// Volume is copied from the slider only when a drag completes.
        /// </summary>
        private void sliVolume_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Slider slider = sender as Slider;
            mePlayer.Volume = slider.Value;
        }
        private void sliVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        #endregion play, pause, stop, mute, seek

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        public bool SourceExists
        {
            get => _sourceExists;
            set
            {
                _sourceExists = value;
                OnPropertyChanged("SourceExists");
            }
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Null or whitespace values are ignored, so clearing Source leaves the previously loaded
        /// media in place. SourceExists is set before the Uri is built, so it is updated even when
        /// new Uri throws for a string that is not an absolute path or URI; that exception is
        /// logged and swallowed.
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace((string)e.NewValue))
            {
                AllInOneMediaPlayer ctrl = (AllInOneMediaPlayer)sender;
                try
                {
                    ctrl.SourceExists = File.Exists((string)e.NewValue);
                    ctrl.mePlayer.Source = new Uri((string)e.NewValue);
                }
                catch(Exception ex)
                {
                    log.Error("", ex);
                }
            }
        }
        
        /// <summary>
        /// These forward directly to named elements of the control's XAML and raise no change
        /// notification.
        /// </summary>
        public Brush BackgroundColor
        {
            get => playerBar.Background;
            set => playerBar.Background = value;
        }
        public Brush ForegroundColor
        {
            get => lblProgressStatus.Foreground;
            set => lblProgressStatus.Foreground = value;
        }
        public Brush ButtonIconColor
        {
            get => playIcon.Foreground;
            set => playIcon.Foreground = value;
        }

        public new event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
