/*
 * Subscribes to SystemEvents.SessionSwitch at construction and forwards each switch, logged and
 * translated into the domain's SessionChangedReason, through the application base's
 * EVENTS.RaiseSessionChanged.
 */
using Microsoft.Win32;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;

namespace WinClient.Tools
{
    /// <summary>
    /// Passes Windows session changes (screen locked or unlocked, remote connects, log-ons) on to
    /// the application's SessionChanged event.
    /// </summary>
    public class WindowsSessionHandler
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ApplicationBaseX _applicationBase;

        public WindowsSessionHandler(ApplicationBaseX applicationBase)
        {
            _applicationBase = applicationBase;
            SystemEvents.SessionSwitch += OnSessionSwitch;
        }

        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // The mapping is one to one by name. Any other reason, such as a remote-control
            // change, becomes None and is still raised, so subscribers also see None.
            SessionChangedReason reason = e.Reason switch
            {
                SessionSwitchReason.ConsoleConnect => SessionChangedReason.ConsoleConnect,
                SessionSwitchReason.ConsoleDisconnect => SessionChangedReason.ConsoleDisconnect,
                SessionSwitchReason.RemoteConnect => SessionChangedReason.RemoteConnect,
                SessionSwitchReason.RemoteDisconnect => SessionChangedReason.RemoteDisconnect,
                SessionSwitchReason.SessionLogon => SessionChangedReason.SessionLogon,
                SessionSwitchReason.SessionLogoff => SessionChangedReason.SessionLogoff,
                SessionSwitchReason.SessionLock => SessionChangedReason.SessionLock,
                SessionSwitchReason.SessionUnlock => SessionChangedReason.SessionUnlock,
                _ => SessionChangedReason.None
            };

            log.Info("Session changed: " + reason);
            // Raised on whatever thread SystemEvents delivers the switch on; nothing here marshals
            // it to the UI thread.
            _applicationBase.EVENTS.RaiseSessionChanged(new AppEvents.SessionChangedEventArgs(reason));
        }
    }
}
