using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Services.Rest
{
    /// <summary>
    /// Handler for webservice connections and login functionality
    /// </summary>
    public class WebserviceLoginHandler
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void ConnectinFailedEventHandler(
            WebserviceLoginHandler _webserviceLoginHandler,
            string errorMessage, WebserviceCallErrorCode code);

        /// <summary>
        /// Login profile for webservice access
        /// </summary>
        private LoginProfile _loginProfile = null;

        /// <summary>
        /// Authentication info from webservice
        /// </summary>
        public AuthInfo AuthInfo { get; set; }

        public LoginProfile LoginProfile
        {
            get { return _loginProfile; }
            set { _loginProfile = value; }
        }

        /// <summary>
        /// Login failed event
        /// </summary>
        private event ConnectinFailedEventHandler _connectinFailedEvt;

        /// <summary>
        /// The connection manager
        /// </summary>
        private ConnectionManager _connectionManager;

        /// <summary>
        /// The main application session base
        /// </summary>
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebserviceLoginHandler(ConnectionManager connectionManager, ConnectinFailedEventHandler connectinFailedEvt)
        {
            _applicationBase = ApplicationBaseX.Instance();
            _connectionManager = connectionManager;
            _connectinFailedEvt = connectinFailedEvt;
            // Token updates are written into _loginProfile, so a profile must already be set
            // (through LoginProfile or a successful login) when this event is raised.
            _applicationBase.EVENTS.LoginTokenUpdate += OnLoginTokenUpdate;
        }

        /// <summary>
        /// Callback event for tokens updates during REST Api login process.
        /// Tokens are taken by LoginProfile and saved into LoginProfile.
        /// LoginProfile tokens are used as Api Call access tokens.
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="refreshToken"></param>
        public void OnLoginTokenUpdate(string accessToken, string refreshToken)
        {
            _loginProfile.AccessToken = accessToken;
            _loginProfile.RefreshToken = refreshToken;
        }

        #region Connect and authenticate

        /// <summary>
        /// Translate int value of login result status to WebserviceCallErrorCode 
        /// </summary>
        /// <param name="status">the status value (int)</param>
        /// <returns></returns>
        private WebserviceCallErrorCode TranslateLoginResultStatus(int status)
        {
            // Status 2 and any unlisted value map to Ok. Success is still decided by the token and
            // user data checks in LoginAsync.
            switch (status)
            {
                case 1: // ERROR
                    return WebserviceCallErrorCode.Failed;
                case 3: // INVALID_CERTIFICATE
                    return WebserviceCallErrorCode.InvalidCertificate;
                case 4: // INVALID_GRANT
                    return WebserviceCallErrorCode.InvalidGrant;
                case 5: // INVALID_SERVER
                    return WebserviceCallErrorCode.InvalidServer;
                default:
                    return WebserviceCallErrorCode.Ok;
            }
        }

        /// <summary>
        /// Login to webservice
        /// </summary>
        /// <param name="loginProfile">Profile with authentication and application settings</param>
        /// <returns>TRUE = login ok, FALSE = login failed</returns>
        public async Task<bool> LoginAsync(LoginProfile loginProfile)
        {
            // A missing profile is reported as InvalidGrant with a localized message.
            if (loginProfile == null)
            {
                log.Error("No login profile found");
                LoginFailed(Localization.GetString("Login_NoCredentials"), WebserviceCallErrorCode.InvalidGrant);
                return false;
            }

            // Compares against the current profile, so _loginProfile must be set whenever the
            // connection manager reports connected.
            if (_connectionManager.WebserviceConnected && loginProfile.Name == _loginProfile.Name)
            {
                log.Info("Webservice already connected");
                return true;
            }

            log.Info("Login for user " + loginProfile.LoginUsername + " at " + loginProfile.Server);
            LoginResult loginResult = await RESTWebservice.Instance().LoginAsync(
                            loginProfile,
                            loginProfile,
                            _applicationBase.ApplicationShutdowncancellationToken);

            WebserviceCallErrorCode errorCode = TranslateLoginResultStatus(loginResult.Status);

            // All four conditions must hold. An Ok status with a missing token or user data falls
            // through to the last branch.
            if (!string.IsNullOrEmpty(loginResult.AccessToken)
                && !string.IsNullOrEmpty(loginResult.RefreshToken)
                && loginResult.Userdata != null
                && errorCode == WebserviceCallErrorCode.Ok)
            {
                // Userdata must be a LoginProfile; any other type throws InvalidCastException.
                LoginProfile lp = (LoginProfile)loginResult.Userdata;
                lp.AccessToken = loginResult.AccessToken;
                lp.RefreshToken = loginResult.RefreshToken;
                // Tokens are copied onto the profile before it becomes the current profile.
                return await ConnectSuccessfulAsync(lp);
            }
            else if (errorCode == WebserviceCallErrorCode.InvalidCertificate)
            {
                // Resulting error is notified by calling class
                return false;
            }
            else if (errorCode == WebserviceCallErrorCode.InvalidServer)
            {
                LoginProfile lp = (LoginProfile)loginResult.Userdata;
                log.Debug("Error connecting to webservice (" + lp?.Server);
                // Here the AccessToken field is passed on as the error message text.
                LoginFailed(loginResult.AccessToken, WebserviceCallErrorCode.InvalidServer);
                return false;
            }
            else if (errorCode == WebserviceCallErrorCode.InvalidGrant)
            {
                LoginProfile lp = (LoginProfile)loginResult.Userdata;
                log.Error("Error connecting to webservice (" + lp?.Server);
                LoginFailed(string.Empty, WebserviceCallErrorCode.InvalidGrant);
                return false;
            }
            else
            {
                // For example, an Ok status without tokens gives the Login_Failed text with
                // "%error" replaced by "Ok".
                string msg = Localization.GetString("Login_Failed");
                msg = msg.Replace("%error", Convert.ToString(errorCode));
                LoginFailed(msg, WebserviceCallErrorCode.Failed);
                return false;
            }
        }

        /// <summary>
        /// Webservice login was successful.
        /// Check the LoginProfile.Server field if login was forwared to another host.
        /// </summary>
        /// <param name="loginProfile">The login profile</param>
        private async Task<bool> ConnectSuccessfulAsync(LoginProfile loginProfile)
        {
            // Stored first so that later token updates are written to this profile.
            _loginProfile = loginProfile;

            // A null task is replaced by a null result, because awaiting a null task throws
            // NullReferenceException.
            AuthInfo authInfo = await (RESTWebservice.Instance().GetAuthInfoAsync(
                _applicationBase.ApplicationShutdowncancellationToken, false) ?? Task.FromResult((AuthInfo)null));

            if (authInfo == null)
            {
                log.Error("AuthInfo not found");
                LoginFailed(string.Empty, WebserviceCallErrorCode.InvalidServer);
                return false;
            }

            // On a redirect the server is replaced and the whole login repeats. The recursion ends
            // only when WsUrl is empty or equals the profile's server. loginProfile and
            // _loginProfile are the same object here, so the stored profile changes too.
            if (!string.IsNullOrWhiteSpace(authInfo.WsUrl)
                && authInfo.WsUrl != _loginProfile.Server)
            {
                log.Info("Forwarding login to " + authInfo.WsUrl);
                string msg = Localization.GetString("AppInfo_ForwardingLogin") + ":   " + authInfo.WsUrl;
                _applicationBase.EVENTS.RaiseDisplayInfo("WebserviceConnectSuccessful", msg);
                loginProfile.Server = authInfo.WsUrl;
                return await LoginAsync(loginProfile);
            }
            else
            {
                // The name is built before Username may be replaced below, so it uses the user
                // name the login was made with.
                _loginProfile.Name = LoginProfile.BuildName(_loginProfile.Server, _loginProfile.Username);

                // Search for UserInfo object and compare the user names
                UserInfo userInfo;
                try
                {
                    userInfo = await RESTWebservice.Instance().GetUserInfoAsync(
                        _applicationBase.ApplicationShutdowncancellationToken, false);

                    if (userInfo == null)
                    {
                        log.Error("UserInfo not found");
                        LoginFailed(string.Empty, WebserviceCallErrorCode.InvalidServer);
                        return false;
                    }

                    // If numeric user name sent, adapt the user name
                    if (VariousUtils.IsNumeric(userInfo.Username))
                    {
                        if (userInfo.Username != loginProfile.Username)
                        {
                            loginProfile.Username = userInfo.Username;
                        }
                    }
                }
                catch (NotSupportedException)
                {
                    // As a fall back, adapt the SIP user name to login user name
                    if (authInfo.ImUserName != loginProfile.Username)
                    {
                        // Only NotSupportedException leads to this fallback; other exceptions
                        // propagate to the caller.
                        loginProfile.Username = authInfo.ImUserName;
                    }
                }

                // Save the login profile
                if (_loginProfile.Save())
                {
                    RegistryUtils.SetRegistryValue(
                        Constants.RegistryPathClient,
                        "currentLoginProfile",
                        _loginProfile.Name);
                }
                else
                {
                    log.Debug("Unable saving login profile");
                    return false;
                }

                // For compatibility reasons (some applications may expect this passwords),
                // password of login credentials should be set as IM and SIP password
                if (string.IsNullOrWhiteSpace(authInfo.ImPassword))
                {
                    authInfo.ImPassword = loginProfile.Password;
                }
                if (string.IsNullOrWhiteSpace(authInfo.SipPassword))
                {
                    authInfo.SipPassword = loginProfile.Password;
                }

                // Published only after the passwords have been filled in.
                AuthInfo = authInfo;
                _applicationBase.ParticipantInfo = await RESTWebservice.Instance().GetParticipantInfoAsync(
                    _applicationBase.ApplicationShutdowncancellationToken, false);
                // Set last, so it is true only after every step above has completed.
                _applicationBase.HttpConnected = true;

                return true;
            }
        }

        /// <summary>
        /// Get the webservice authentication information
        /// </summary>
        /// <returns>the authentication information</returns>
        public async Task<AuthInfo> GetAuthInfoAsync()
        {
            return await RESTWebservice.Instance().GetAuthInfoAsync(
                        _applicationBase.ApplicationShutdowncancellationToken, false);
        }

        /// <summary>
        /// Login failed, notify via event
        /// </summary>
        /// <param name="errorMessage">the error message</param>
        /// <param name="code">the error code</param>
        private void LoginFailed(string errorMessage, WebserviceCallErrorCode code)
        {
            // Does nothing when no handler was passed to the constructor.
            if (_connectinFailedEvt != null)
            {
                _connectinFailedEvt(this, errorMessage, code);
            }
        }
        #endregion
    }
}
