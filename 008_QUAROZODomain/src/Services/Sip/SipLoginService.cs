/*
 * Registers one SIP account through the shared SIPInterface held by ApplicationBaseX and keeps the
 * shared connection state in step with the outcome. ConnectAsync remembers the account and runs
 * the blocking Connect on a thread-pool thread, then logs the return code. Registered and
 * Unregistered take a registration outcome, update SipConnected and MyNumber, raise the handlers
 * given to the constructor and notify the Outlook plug if one is present. ReconnectAsync shuts the
 * interface down, initializes it again and connects with the remembered account.
 */
using QUAROZO.Domain.Models.IPC.OutlookMessages;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Sip.Interfaces;
using QUAROZO.Language;
using System.Reflection;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Services.Sip
{
    public class SipLoginService : ISipLoginService
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ConnectionManager _connectionManager;
        private ApplicationBaseX _applicationBase;
        /// <summary>
        /// Last account passed to ConnectAsync. A null argument reuses it, and Registered reads its
        /// Username, so it must be set before a successful registration is reported.
        /// </summary>
        private SipAccount _account;

        public delegate void ConnectedEventHandler(bool isReregister, string number);
        private event ConnectedEventHandler _connectedEvt;

        public delegate void DisconnectedEventHandler(string reason);
        public event DisconnectedEventHandler _disconnectedEvt;

        public delegate void ConnectionFailedEventHandler(string reason);
        public event ConnectionFailedEventHandler _connectionFailedEvt;

        public SipLoginService(ConnectionManager connectionManager, ConnectedEventHandler connectedEvt, DisconnectedEventHandler disconnectedEvt, ConnectionFailedEventHandler connectionFailedEvt)
        {
            _applicationBase = ApplicationBaseX.Instance();

            _connectionManager = connectionManager;

            _connectedEvt = connectedEvt;
            _disconnectedEvt = disconnectedEvt;
            _connectionFailedEvt = connectionFailedEvt;
        }

        public async Task ConnectAsync(SipAccount sipAccount)
        {
            // Skips the call only when already connected and the same account is passed again,
            // compared with ==. A null argument never takes this shortcut.
            if (_connectionManager.SipConnected && sipAccount != null && sipAccount == _account)
            {
                log.Info("SIP already connected");
                return;
            }

            await Task.Run(() =>
            {
                if (_applicationBase.SIPInterface != null)
                {
                    // A null account keeps the previously stored one. If none was ever stored,
                    // nothing happens and no event is raised.
                    if (sipAccount != null)
                    {
                        _account = sipAccount;
                    }
                    if (_account != null)
                    {
                        log.Info("connecting " + _account.Username + " at " + _account.Server);

                        SIPInterface.SipConnectReturnCode returnCode = _applicationBase.SIPInterface.Connect(_account.Server, _account.Username, _account.Password);
                        HandleConnectReturnCode(returnCode);
                    }
                }
            });

        }

        /// <summary>
        /// Only REGISTER_Failed shows a warning to the user. Missing credentials is only logged,
        /// and codes not listed here are ignored.
        /// </summary>
        private void HandleConnectReturnCode(SIPInterface.SipConnectReturnCode code)
        {
            switch (code)
            {
                case SIPInterface.SipConnectReturnCode.REGISTER_Success:
                    log.Info("SIP login successful");
                    break;
                case SIPInterface.SipConnectReturnCode.REGISTER_SuccessTcpInsteadOfUdp:
                    log.Info("SIP login successful (connected TCP instead of UDP)");
                    break;
                case SIPInterface.SipConnectReturnCode.REGISTER_SuccessUdpInsteadOfTcp:
                    log.Info("SIP login successful (connected UDP instead of TCP)");
                    break;
                case SIPInterface.SipConnectReturnCode.REGISTER_MissingCredentials:
                    log.Error("SIP login error: missing credentials");
                    break;
                case SIPInterface.SipConnectReturnCode.REGISTER_Failed:
                    log.Error("SIP login error: register failed");
                    _applicationBase.EVENTS.RaiseDisplayWarning("SipNotConnected", Localization.GetString("AppInfo_SipNotConnected"));
                    break;
            }
        }

        public async Task ReconnectAsync()
        {
            // The lock is held across teardown, the delay, re-initialization and the connect, and
            // is released only after ConnectAsync completes.
            _applicationBase.SIPInterface.LockSIPInterface();
            log.Info("reconnect SIP connection");

            _applicationBase.SIPInterface.Disconnect();
            _applicationBase.SIPInterface.Exit(false);

            // Waits 500 ms between Exit and Init before the interface is rebuilt.
            await Task.Delay(500);

            _applicationBase.SIPInterface.Init();
            _applicationBase.SIPInterface.InitWithSettings();
            // Passing null reconnects with the stored account and bypasses the already-connected
            // check.
            await ConnectAsync(null);

            _applicationBase.SIPInterface.UnlockSIPInterface();
            _applicationBase.AudioDeviceService.ActivateDevices();
        }

        public void Unregistered(bool successful, int state, string reason)
        {
            // State is cleared before the handler runs, so handlers see SipConnected false and
            // MyNumber empty.
            _applicationBase.SipConnected = false;
            _applicationBase.MyNumber = string.Empty;
            _disconnectedEvt?.Invoke(reason);
            if (_applicationBase.OutlookPlug != null)
            {
                _applicationBase.OutlookPlug.SendMessage(UserUnregistered.ID, Newtonsoft.Json.JsonConvert.SerializeObject(new UserUnregistered()));
            }
        }

        public void Registered(bool successful, int state, string reason, bool isReregister)
        {
            // A failed registration only raises the failure handler and leaves SipConnected and
            // MyNumber unchanged.
            if (successful)
            {      
                log.Info("registered " + _account.Username);
                _applicationBase.SipConnected = true;
                // Drops the first five characters of the username, so "abcde42" gives "42".
                // Usernames of five characters or fewer give an empty number.
                _applicationBase.MyNumber = _account.Username.Length > 5 ? _account.Username.Substring(5, _account.Username.Length - 5) : string.Empty;
                _connectedEvt?.Invoke(isReregister, _applicationBase.MyNumber);
                if (_applicationBase.OutlookPlug != null)
                {
                    _applicationBase.OutlookPlug.SendMessage(UserRegistered.ID, Newtonsoft.Json.JsonConvert.SerializeObject(new UserRegistered()));
                }
            }
            else
            {
                _connectionFailedEvt?.Invoke(reason);
            }
        }
    }
}
