/*
 * Owns the XMPP, SIP and webservice login handlers, keeps a connected flag for each, and turns
 * their callbacks into application events and warnings. The services are built in the constructor
 * with this manager's callbacks, and each connect call only builds an account and hands it to the
 * service. XmppReconnect gets fresh credentials from the webservice handler. A successful XMPP
 * connection initialises contact history and runs post-login work: pending subscriptions,
 * restoring the own presence, roster presence requests and fetching offline messages.
 */
using System;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Services.Sip;
using QUAROZO.Domain.Services.Sip.Interfaces;
using QUAROZO.Domain.Services.Xmpp;
using QUAROZO.Domain.Services.Xmpp.Interfaces;
using static System.Reflection.MethodBase;
using Constants = QUAROZO.Domain.Utilities.Constants;
using Exceptions = QUAROZO.Domain.Models.Others.Exceptions;

namespace QUAROZO.Domain.Services.Others
{
  public class ConnectionManager
  {
    private static readonly LoggerService log = LoggerService.GetLogger(GetCurrentMethod().DeclaringType);
    private readonly string _debugId = Guid.NewGuid().ToString();

    /// <summary>
    /// These flags change only in LoginAsync and in the connection callbacks below.
    /// </summary>
    private bool _sipConnected = false;
    private bool _xmppConnected = false;
    private bool _webserviceConnected = false;
    private WebserviceLoginHandler _webserviceLoginHandler = null;

    private readonly ApplicationBaseX _applicationBase = null;

    public bool SipConnected
    {
      get
      {
        return _sipConnected;
      }
    }

    public bool XmppConnected
    {
      get
      {
        return _xmppConnected;
      }
    }
    public bool WebserviceConnected
    {
      get
      {
        return _webserviceConnected;
      }
    }

    public IXmppLoginService XmppLoginService { get; private set; }
    public ISipLoginService SipLoginService { get; private set; }

    /// <summary>
    /// Each login service receives this manager and its connected, disconnected and failure
    /// callbacks.
    /// </summary>
    public ConnectionManager()
    {
      _applicationBase = ApplicationBaseX.Instance();
      XmppLoginService = new XmppLoginService(this, XMPPConnectedCallback, XMPPDisconnectedCallback, XMPPConnectionFailed);
      SipLoginService = new SipLoginService(this, SIPConnectedCallback, SIPDisconnectedCallback, SIPConnectionFailed);
      _webserviceLoginHandler = new WebserviceLoginHandler(this, WebserviceConnectionFailedCallback);
    }

    /// <summary>
    /// The flag is cleared first, so a failed login leaves it false. Null is returned whenever the
    /// handler reports failure.
    /// </summary>
    public async Task<AuthInfo> LoginAsync(LoginProfile loginProfile)
    {
      _webserviceConnected = false;
      _applicationBase.EVENTS.RaiseUpdateStartupInfo(Language.Localization.GetString("StartupInfo_Login"));
      if (await _webserviceLoginHandler.LoginAsync(loginProfile))
      {
        _webserviceConnected = true;
        return _webserviceLoginHandler.AuthInfo;
      }
      return null;
    }

    public async Task ConnectXmppAsync(string server, string username, string password)
    {
      // When IM is disabled (ImFeatureMode.None), no connection is attempted.
      if (XmppLoginService.ImFeatureMode == ChatHandler.ImFeatureMode.None) return;

      var account = new XmppAccount()
      {
        Server = server,
        Username = username,
        Password = password
      };
      await XmppLoginService.ConnectAsync(account);
    }

    public async Task ConnectSipAsync(string server, string username, string password)
    {
      var account = new SipAccount()
      {
        Server = server,
        Username = username,
        Password = password
      };
      await SipLoginService.ConnectAsync(account);
    }

    private async void XMPPDisconnectedCallback(object sender, string reason, int reasonCode)
    {
      _xmppConnected = false;
      _applicationBase.EVENTS.RaiseXmppDisconnected(reason, reasonCode);
      // Contact history is cleared on every disconnect and rebuilt on connect. The warning is
      // suppressed while the app is closing, so a normal shutdown shows no warning.
      if (_applicationBase.KontaktVerlaufHandler != null) await _applicationBase.KontaktVerlaufHandler.ClearAsync();
      if (!_applicationBase.AppClosing) _applicationBase.EVENTS.RaiseDisplayWarning("XmppNotConnected", Language.Localization.GetString("AppInfo_XmppNotConnected"));
    }

    /// <summary>
    /// Order: flag, contact history, post-login tasks, then the connected event and removal of the
    /// warning. The event therefore fires only after the awaited post-login steps finish.
    /// </summary>
    private async void XMPPConnectedCallback(Jid jid)
    {
      _xmppConnected = true;
      if (_applicationBase.KontaktVerlaufHandler != null) await _applicationBase.KontaktVerlaufHandler.InitAsync();
      await DoPostXMPPLoginTasksAsync(jid);
      _applicationBase.EVENTS.RaiseXmppConnected(jid);
      _applicationBase.EVENTS.RaiseRemoveInfo("XmppNotConnected");
    }

    /// <summary>
    /// Unlike a disconnect, a failed connection shows the warning even while the app is closing.
    /// </summary>
    private void XMPPConnectionFailed(object sender, string reason)
    {
      _xmppConnected = false;
      _applicationBase.EVENTS.RaiseXmppConnectionFailed(reason);
      _applicationBase.EVENTS.RaiseDisplayWarning("XmppNotConnected", Language.Localization.GetString("AppInfo_XmppNotConnected"));
    }

    /// <summary>
    /// Returns without action when IM is disabled or no auth info can be read. Otherwise it
    /// connects with the IM server and credentials from the current auth info.
    /// </summary>
    public async Task XmppReconnect()
    {
      if (XmppLoginService.ImFeatureMode == ChatHandler.ImFeatureMode.None) return;

      AuthInfo info = await _webserviceLoginHandler.GetAuthInfoAsync();
      if (info == null)
      {
        log.Error("Unable reading auth info for reconnecting XMPP");
        return;
      }
      log.Info("Reconnecting XMPP");
      var account = new XmppAccount()
      {
        Server = info.ImServer,
        Username = info.ImUserName,
        Password = info.ImPassword,
      };
      await XmppLoginService.ConnectAsync(account);
    }

    /// <summary>
    /// The flag is cleared and the event raised on every disconnect; the warning is suppressed only
    /// during shutdown.
    /// </summary>
    private void SIPDisconnectedCallback(string reason)
    {
      _sipConnected = false;
      _applicationBase.EVENTS.RaiseSipDisconnected(new SipDisconnectedEventArgs(reason));
      if (!_applicationBase.AppClosing) _applicationBase.EVENTS.RaiseDisplayWarning("SipNotConnected", Language.Localization.GetString("AppInfo_SipNotConnected"));
    }

    /// <summary>
    /// Every registration removes both SIP warnings. Only a first registration subscribes the
    /// number, raises SipConnected and handles a callto/tel start argument, so re-registrations do
    /// not redial.
    /// </summary>
    private void SIPConnectedCallback(bool isReregister, string number)
    {
      _sipConnected = true;
      _applicationBase.EVENTS.RaiseRemoveInfo("SipNotConnected");
      _applicationBase.EVENTS.RaiseRemoveInfo("NoValidSipRegistration");
      if (!isReregister)
      {
        _applicationBase.SIPInterface.SubscribeNumber(number);
        _applicationBase.EVENTS.RaiseSipConnected(new EventArgs());

        // If the key is missing, TryGetValue leaves the value null, and the whitespace check
        // covers that. A callto argument takes precedence over tel.
        _applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_CALLTO, out string calltoNumber);
        if (string.IsNullOrWhiteSpace(calltoNumber))
        {
          _applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_TEL, out calltoNumber);
        }
        if (!string.IsNullOrWhiteSpace(calltoNumber))
        {
          _applicationBase.EVENTS.RaiseCallto(new CalltoEventArgs(calltoNumber));
        }
      }
    }

    private void SIPConnectionFailed(string reason)
    {
      _sipConnected = false;
      _applicationBase.EVENTS.RaiseSipConnectionFailed(new SipConnectionFailedEventArgs(reason));
      _applicationBase.EVENTS.RaiseDisplayWarning("SipNotConnected", Language.Localization.GetString("AppInfo_SipNotConnected"));
    }

    /// <summary>
    /// Forwards the handler's error text and code as a LoginFailed event.
    /// </summary>
    private void WebserviceConnectionFailedCallback(WebserviceLoginHandler webserviceLoginHandler, string errorMessage, WebserviceCallErrorCode code)
    {
      _applicationBase.EVENTS.RaiseLoginFailed(new LoginFailedEventArgs(errorMessage, code));
    }

    /// <summary>
    /// Subscription processing runs in the background and is not awaited. Restoring presence runs
    /// on a worker and is awaited; if AppStartActionsAsync returns false, the stored presence is
    /// reapplied, with an Unknown source replaced by AppStart. ConfigureAwait(false) lets the
    /// remaining steps continue on a pool thread.
    /// </summary>
    private async Task DoPostXMPPLoginTasksAsync(Jid jid)
    {
      _ = Task.Run(async () =>
      {
        await _applicationBase.ChatHandler.ProcessPendingSubscriptionRequests();
        await _applicationBase.RosterManager.SubscribeAllSpeeddialsAsync(false);
      });

      PEPStatusHandler.Instance().ActivateIdleTimer();
      await Task.Run(async () =>
      {
        if (!await PEPStatusHandler.Instance().AppStartActionsAsync())
        {
          PresenceInfo info = await PEPStatusHandler.Instance().GetPresenceInfoAsync(jid);
          if (info != null)
          {
            var source = (PresenceStateSourceType?)PEPStatusHandler.Instance().GetPEPStateSource(jid.Bare);
            await PEPStatusHandler.Instance().SetPEPStateAsync(info.State, info.Statemessage, source != PresenceStateSourceType.Unknown ? source.Value : PresenceStateSourceType.AppStart, info.ValidUntil);
          }
        }
      }).ConfigureAwait(false);

      await PEPStatusHandler.Instance().RequestRosterItemPEPStatesAsync();

      try
      {
        // A missing setting yields int.MinValue, which takes the "now" branch below. With no
        // stored timestamp, the query therefore starts at the current time.
        int timestamp = _applicationBase.Settings.GetIntValue(typeof(SettingOfflineMessageTimestamp)) ?? int.MinValue;
        if (timestamp <= 0)
        {
          timestamp = (int)new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
        }
        // A null XMPP interface yields 0, so nothing is stored. Only a positive returned timestamp
        // replaces the setting for the next login.
        int newtimestamp = await (_applicationBase?.XMPPInterface?.QueryMessagesAsync(timestamp) ?? Task.FromResult(0));
        if (newtimestamp > 0)
        {
          _applicationBase.Settings.SetValue(typeof(SettingOfflineMessageTimestamp), newtimestamp);
        }
      }
      catch (Exceptions.NotConnectedException)
      {
      }
    }
  }
}
