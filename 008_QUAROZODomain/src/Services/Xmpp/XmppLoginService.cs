/*
 * Drives XMPP login through the application's XMPPInterface. It turns connect, disconnect and
 * failure notifications into shared application state (MyJid and XmppConnected), a
 * connection-state event and the callbacks passed to the constructor. ConnectAsync remembers the
 * last account given, so a later call with null reuses it. Connected writes the bound Jid into the
 * current login profile when the profile has none yet.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Services.Xmpp.Interfaces;
namespace QUAROZO.Domain.Services.Xmpp;

public class XmppLoginService : IXmppLoginService
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Last non-null account passed to ConnectAsync; null until the first one arrives.
    /// </summary>
    private XmppAccount _account;
    private readonly ConnectionManager _connectionManager;
    private readonly ApplicationBaseX _applicationBase;
    public QUAROZO.Domain.Services.Messaging.ChatHandler.ImFeatureMode ImFeatureMode { get; set; } = Services.Messaging.ChatHandler.ImFeatureMode.Full;

    public delegate void ConnectedEventHandler(Jid jid);

    public delegate void DisconnectedEventHandler(object sender, string reason, int reasonCode);

    public delegate void ConnectionFailedEventHandler(object sender, string reason);

    private event ConnectedEventHandler _connectedEvt;

    public event DisconnectedEventHandler _disconnectedEvt;

    public event ConnectionFailedEventHandler _connectionFailedEvt;

    public XmppLoginService(ConnectionManager connectionManager, ConnectedEventHandler connectedEvt, DisconnectedEventHandler disconnectedEvt, ConnectionFailedEventHandler connectionFailedEvt)
    {
        _applicationBase = ApplicationBaseX.Instance();
        _connectionManager = connectionManager;
        _connectedEvt = connectedEvt;
        _disconnectedEvt = disconnectedEvt;
        _connectionFailedEvt = connectionFailedEvt;
    }

    public void Disconnected(string reason, int reasonCode)
    {
        log.Info("reason: " + reason);
        // Any reason code other than 1 clears MyJid, and code 1 keeps it. XmppConnected and the
        // state event are updated in every case before the caller's callback runs.
        if (reasonCode != 1)
        {
            _applicationBase.MyJid = null;
        }
        _applicationBase.XmppConnected = false;
        _applicationBase.EVENTS.RaiseMyXmppConnectionStateChanged(false, reasonCode);
        _disconnectedEvt?.Invoke(this, reason, reasonCode);
    }

    public void ConnectionFailed(string reason)
    {
        log.Info("reason: " + reason);
        _connectionFailedEvt?.Invoke(this, reason);
    }

    /// <summary>
    /// Sets MyJid and XmppConnected before raising the state event, so handlers see the new Jid;
    /// the Jid is saved to the login profile only when the profile has none.
    /// </summary>
    public void Connected(string jid)
    {
        _applicationBase.MyJid = new Jid(jid);
        _applicationBase.XmppConnected = true;
        _applicationBase.EVENTS.RaiseMyXmppConnectionStateChanged(true, -1);
        log.Info("connected " + _applicationBase.MyJid?.Full);
        if (_applicationBase.MyJid != null)
        {
            Models.Others.LoginProfile currentLoginProfile = Models.Others.LoginProfile.GetCurrentLoginProfile();
            if (currentLoginProfile != null && currentLoginProfile.Jid == null)
            {
                currentLoginProfile.Jid = _applicationBase.MyJid;
                currentLoginProfile.Save();
            }
        }
        _connectedEvt?.Invoke(_applicationBase.MyJid);
    }

    /// <summary>
    /// When already connected, the same account returns at once (compared by reference unless
    /// XmppAccount overloads ==). Any other argument, null included, disconnects first. A null
    /// account reconnects with the stored one, and if none was ever given nothing connects.
    /// </summary>
    public async Task ConnectAsync(XmppAccount xmppAccount)
    {
        if (_connectionManager.XmppConnected)
        {
            if (xmppAccount != null && xmppAccount == _account)
            {
                log.Info("XMPP already connected");
                return;
            }
            await _applicationBase.XMPPInterface.DisconnectAsync(false);
        }
        if (_applicationBase.XMPPInterface == null)
        {
            return;
        }
        if (xmppAccount != null)
        {
            _account = xmppAccount;
        }
        if (_account != null)
        {
            log.Info("connecting " + _account.Username + "@" + _account.Server);
            await _applicationBase.XMPPInterface.ConnectAsync(_account.Server, _account.Username, _account.Password, -1, ApplicationBaseX.Instance().MyUsername, Constants.AppDataRoamingPath);
        }
    }

    public async Task ReConnectAsync()
    {
        if (_applicationBase.XMPPInterface != null)
        {
            await _applicationBase.XMPPInterface.DisconnectAsync(prepareForReconnect: true);
            // Waits one second between the disconnect and ReconnectAsync.
            await Task.Delay(1000);
            await _applicationBase.XMPPInterface.ReconnectAsync();
        }
    }
}
