using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WinClient.Model;

namespace WinClient.View.Notifier
{
    /// <summary>
    /// Base of the notification window: a borderless topmost popup that slides in above the
    /// taskbar of the screen showing the main window on Notify, stays open StayOpenMilliseconds
    /// (while the mouse is not over it) and slides out again. With "remember position" set and a
    /// saved position, it opens there instead.
    /// </summary>
    public class TaskbarNotifier : Window
    {
        protected ApplicationBase _applicationBaseUI;
        protected readonly ApplicationBaseX _applicationBase = ApplicationBaseX.Instance();

        private readonly DispatcherTimer _stayOpenTimer = new DispatcherTimer();
        private bool _visible;
        private bool _atSavedPosition;

        public TaskbarNotifier()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            _stayOpenTimer.Tick += (sender, e) => SlideOut();
        }

        public int OpeningMilliseconds { get; set; } = 500;

        public int HidingMilliseconds { get; set; } = 500;

        public int StayOpenMilliseconds { get; set; } = 5000;

        /// <summary>
        /// The main window's bounds; the popup opens on the screen that shows them.
        /// </summary>
        public System.Drawing.Rectangle ParentWindowPositionAndSize { get; set; }

        public void Notify()
        {
            _stayOpenTimer.Stop();
            if (!_visible)
            {
                _visible = true;
                Show();
                UpdateLayout();
                SlideIn();
            }
            RestartStayOpenTimer();
        }

        public void ForceHidden()
        {
            _stayOpenTimer.Stop();
            BeginAnimation(TopProperty, null);
            _visible = false;
            Hide();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _stayOpenTimer.Stop();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_visible)
            {
                RestartStayOpenTimer();
            }
        }

        private void RestartStayOpenTimer()
        {
            _stayOpenTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(1, StayOpenMilliseconds));
            _stayOpenTimer.Start();
        }

        private void SlideIn()
        {
            int left = _applicationBase.Settings.GetIntValue(typeof(SettingCallinfoWindowpositionLeft)) ?? int.MinValue;
            int top = _applicationBase.Settings.GetIntValue(typeof(SettingCallinfoWindowpositionTop)) ?? int.MinValue;
            _atSavedPosition = _applicationBase.Settings.GetBoolValue(typeof(SettingRememberPosition)) == true && left != int.MinValue && top != int.MinValue;
            if (_atSavedPosition)
            {
                Left = left;
                Top = top;
                return;
            }

            Rect workArea = GetWorkArea();
            Left = workArea.Right - ActualWidth;
            AnimateTop(workArea.Bottom, workArea.Bottom - ActualHeight, OpeningMilliseconds, null);
        }

        private void SlideOut()
        {
            _stayOpenTimer.Stop();
            // A Notify during the slide-out slides in again; its animation replaces this one.
            _visible = false;
            if (_atSavedPosition)
            {
                ForceHidden();
                return;
            }
            AnimateTop(Top, GetWorkArea().Bottom, HidingMilliseconds, ForceHidden);
        }

        private void AnimateTop(double from, double to, int milliseconds, Action completed)
        {
            var animation = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(Math.Max(0, milliseconds)));
            animation.Completed += (sender, e) =>
            {
                // The animation is taken off so the position can be set (and dragged) again.
                BeginAnimation(TopProperty, null);
                Top = to;
                completed?.Invoke();
            };
            BeginAnimation(TopProperty, animation);
        }

        /// <summary>
        /// The working area (without the taskbar) of the screen showing the main window, in WPF
        /// units.
        /// </summary>
        private Rect GetWorkArea()
        {
            Matrix toDevice = PresentationSource.FromVisual(this)?.CompositionTarget.TransformToDevice ?? Matrix.Identity;
            Matrix fromDevice = toDevice;
            fromDevice.Invert();

            System.Drawing.Rectangle parent = ParentWindowPositionAndSize;
            Point parentTopLeft = toDevice.Transform(new Point(parent.Left, parent.Top));
            Vector parentSize = toDevice.Transform(new Vector(parent.Width, parent.Height));
            var screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)parentTopLeft.X, (int)parentTopLeft.Y, (int)parentSize.X, (int)parentSize.Y));

            System.Drawing.Rectangle area = screen.WorkingArea;
            return new Rect(fromDevice.Transform(new Point(area.Left, area.Top)), fromDevice.Transform(new Point(area.Right, area.Bottom)));
        }
    }
}
