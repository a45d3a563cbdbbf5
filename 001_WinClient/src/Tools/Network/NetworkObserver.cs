/*
 * Subscribes to Windows network availability changes at construction and, on each change to
 * available, reconnects whichever of the SIP and chat connections the shared connection manager
 * reports as down. The connection manager is read from the application base on every event, so one
 * created after this observer is still used.
 */
using System.Net.NetworkInformation;
using System.Reflection;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;

namespace WinClient.Tools.Network
{
    /// <summary>
    /// Watches the network. When it comes back after a loss, the SIP and chat connections that
    /// are down are set up again (only once the user is logged in).
    /// </summary>
    public class NetworkObserver
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ApplicationBaseX _applicationBase;

        public NetworkObserver(ApplicationBaseX applicationBase)
        {
            _applicationBase = applicationBase;
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        private async void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            log.Info("Network " + (e.IsAvailable ? "available" : "not available"));

            var connectionManager = _applicationBase.ConnectionManager;
            // A loss only logs. A return while the application closes, before a connection manager
            // exists, or while the web service is not connected does nothing.
            if (!e.IsAvailable || _applicationBase.AppClosing || connectionManager == null || !connectionManager.WebserviceConnected)
            {
                return;
            }

            try
            {
                if (!connectionManager.SipConnected)
                {
                    await connectionManager.SipLoginService.ReconnectAsync();
                }
                // Chat reconnects only when its feature mode is not None. SIP goes first and both
                // share one try, so a SIP failure also skips the chat reconnect.
                if (!connectionManager.XmppConnected && connectionManager.XmppLoginService.ImFeatureMode != ChatHandler.ImFeatureMode.None)
                {
                    await connectionManager.XmppLoginService.ReConnectAsync();
                }
            }
            catch (Exception ex)
            {
                log.Error("Reconnecting after the network came back failed", ex);
            }
        }
    }
}
