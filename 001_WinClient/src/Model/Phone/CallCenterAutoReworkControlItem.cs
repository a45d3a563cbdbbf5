/*
 * Counts down a call-center auto-rework timeout and, when it runs out, reports a
 * StopCallCenterAutoRework response through the supplied click handler. The constructor starts a
 * thread-pool timer that ticks at once and then every 100 ms. Each tick passes the stopwatch's
 * elapsed time to UpdateCountdown, which updates the bindable Countdown text. Dispose stops the
 * timer.
 */
using System.ComponentModel;

using System.Diagnostics;

using System.Threading;
using WinClient.Model.Notifier;
using static WinClient.Model.Notifier.Notification;

namespace WinClient.Model.Phone
{
    public class CallCenterAutoReworkControlItem : INotifyPropertyChanged, IDisposable
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private Timer? _timer;
        private int _timeout;
        private OnNotificationClickDelegate _clickHandler;
        private string? _countdown;
        public CallCenterAutoReworkControlItem(OnNotificationClickDelegate clickHandler, int timeout)
        {
            _clickHandler = clickHandler;
            _timeout = timeout;
            StartCallTimer();
        }

        public void Dispose()
        {
            StopCallTimer();
        }
        public string? Countdown
        {
            get { return _countdown; }
            set
            {
                _countdown = value;
                OnPropertyChanged("Countdown");
            }
        }
        /// <summary>
        /// Remaining time is the timeout minus whole elapsed seconds: with a 30 s timeout, 12.7 s
        /// elapsed gives 30 - 12 = 18, shown as "18". Countdown is set only when that text changes,
        /// so it changes about once per second.
        /// </summary>
        public void UpdateCountdown(TimeSpan value)
        {
            var diff = (int)value.TotalSeconds;
            if (_timeout - diff > 0)
            {
                var diffText = Convert.ToString(_timeout - diff);
                if (diffText != _countdown)
                {
                    Countdown = diffText;
                }
            }
            else
            {
                // Reached once elapsed seconds equal the timeout, or on the first tick when the
                // timeout is zero or less. The countdown shows 0, the timer stops, and the handler
                // runs on the timer's thread.
                Countdown = "0";
                StopCallTimer();
                _clickHandler(new CallCenterAutoReworkNotificationResponseInfo()
                {
                    Action = NotificationResponseInfo.ResonseActions.StopCallCenterAutoRework
                });
            }
        }
        public void StartCallTimer()
        {
            if (_timer == null)
            {
                _stopwatch.Restart();
                _timer = new Timer(CallTimerTick, null, 0, 100);
            }
        }

        public void StopCallTimer()
        {
            _stopwatch.Stop();
            if (_timer != null) { _timer.Dispose(); }
        }

        private void CallTimerTick(Object? o)
        {
            UpdateCountdown(_stopwatch.Elapsed);
        }


        //Implement INotifyPropertyChanged interface
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            //Raise event
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
