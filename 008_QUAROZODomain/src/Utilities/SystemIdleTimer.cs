using System;
using System.Runtime.InteropServices;
using Timer = System.Timers.Timer;

namespace QUAROZO.Domain.Utilities
{
    public class SystemIdleTimerEventArgs : EventArgs
    {
        public SystemIdleTimerEventArgs(bool limitReached, int idleSeconds)
        {
            LimitReached = limitReached;
            IdleSeconds = idleSeconds;
        }

        /// <summary>
        /// True when the user has just become idle for the limit, false when input came back.
        /// </summary>
        public bool LimitReached { get; }

        public int IdleSeconds { get; }
    }

    /// <summary>
    /// Watches the time since the user's last keyboard or mouse input (once a second) and calls
    /// back once when it reaches IdleTimeLimit seconds and once when input comes back.
    /// </summary>
    public class SystemIdleTimer
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private readonly Timer _timer;
        private readonly EventHandler<SystemIdleTimerEventArgs> _callback;
        private bool _limitReached;

        public SystemIdleTimer(int idleTimeLimit, EventHandler<SystemIdleTimerEventArgs> callback)
        {
            IdleTimeLimit = idleTimeLimit;
            _callback = callback;
            _timer = new Timer(1000) { AutoReset = true };
            _timer.Elapsed += (s, e) => Check(GetIdleSeconds());
            _timer.Start();
        }

        /// <summary>
        /// Seconds without input after which the user counts as idle.
        /// </summary>
        public int IdleTimeLimit { get; set; }

        public void StopTimer()
        {
            _timer.Stop();
            _timer.Dispose();
        }

        private void Check(int idleSeconds)
        {
            if (!_limitReached && idleSeconds >= IdleTimeLimit)
            {
                _limitReached = true;
                _callback?.Invoke(this, new SystemIdleTimerEventArgs(true, idleSeconds));
            }
            else if (_limitReached && idleSeconds < IdleTimeLimit)
            {
                _limitReached = false;
                _callback?.Invoke(this, new SystemIdleTimerEventArgs(false, idleSeconds));
            }
        }

        private static int GetIdleSeconds()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf<LASTINPUTINFO>() };
            if (!GetLastInputInfo(ref info))
            {
                return 0;
            }
            return (int)(unchecked((uint)Environment.TickCount - info.dwTime) / 1000);
        }
    }
}
