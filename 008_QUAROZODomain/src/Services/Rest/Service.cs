/*
 * Wraps a generated REST client and an OAuth token endpoint behind one class that logs in, keeps
 * tokens and forwards API calls. Callers set BaseUrl, RestServicePath and the UA properties, then
 * call Init, which builds one HttpClient shared with the generated Client. ConnectAsync then loads
 * or fetches tokens and puts the access token on that HttpClient as a bearer header. Each API
 * wrapper retries a failing call once after a second; on a Swagger error it hands over to
 * HandleSwaggerExceptionAsync, which refreshes tokens on a 401 and throws a WebserviceException.
 * Static semaphores serialize token refreshes and redirect saves across all instances.
 */
using IdentityModel.Client;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Services.Rest
{
    /// <summary>
    /// Token fields, the HttpClient and the stopwatch belong to each instance, while both
    /// semaphores are static, so separate instances wait on the same locks but never share tokens.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Created by Init and also handed to the generated Client, so the bearer header set on it
        /// by ConnectAsync or RefreshTokenAsync applies to every API call; a second Init replaces
        /// it and the header set before is gone until ConnectAsync runs again.
        /// </summary>
        private HttpClient _httpClient = null;
        /// <summary>
        /// BaseUrl is joined to other strings by plain concatenation, for the API base in Init and
        /// for the token and revoke endpoints in GetEndpoints, so it has to carry its own trailing
        /// separator.
        /// </summary>
        public string BaseUrl { get; set; }
        public string RestServicePath { get; set; }

        /// <summary>
        /// These three values are copied to the generated Client only inside Init, so they must be
        /// set before Init; later changes do not reach the client. UAProductName is URL-encoded on
        /// the way, the other two go unchanged.
        /// </summary>
        public string UAProductName { get; set; }
        public string UAProductVersion { get; set; }
        public string UAComment { get; set; }
        public const string USERAGENT_PRODUCTNAME = "TeamSIPWin";
        /// <summary>
        /// Built anew on each read as product/version followed by a space and the comment from
        /// Utils; within this class only ResolveQuickLoginCodeAsync sends it, while the API client
        /// uses the UA properties instead.
        /// </summary>
        public string UserAgentString
        {
            get
            {
                return USERAGENT_PRODUCTNAME + "/" + Utils.Version + " " + Utils.BuildUserAgentComment();

            }
        }
        /// <summary>
        /// Stays null until Init; the wrappers that test it for null return their default result
        /// without any network call.
        /// </summary>
        private Client _swaggerClient = null;

        /// <summary>
        /// Both endpoint fields are filled only by ConnectAsync, and RetrieveTokensAsync,
        /// RefreshTokenAsync and LogoutAsync read them, so those depend on ConnectAsync having run
        /// first.
        /// </summary>
        private string _tokenEndpoint;
        private string _revokeEndpoint;
        /// <summary>
        /// The current token pair; RetrieveTokensAsync and RefreshTokenAsync overwrite both only
        /// after a successful response, and the refresh token is the one LogoutAsync revokes.
        /// </summary>
        private string _accessToken;
        private string _refreshToken;
        /// <summary>
        /// Sent as the extra device_id form parameter on every password and refresh token request.
        /// </summary>
        private string _deviceId;

        /// <summary>
        /// Sent as the client id on password, refresh and revoke requests, and as ClientId in the
        /// quick-login resolve request.
        /// </summary>
        private const string _clientId = "app-win";

        /// <summary>
        /// Kept in memory after ConnectAsync so that RefreshTokenAsync can fall back to a password
        /// grant when the refresh token is rejected or the refresh request fails.
        /// </summary>
        private string _username;
        private string _password;

        /// <summary>
        /// One logger for the class, resolved from the declaring type when the type is initialized.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public phone model that callers pass to GetQuickDiallingsAsync; TranslatePhoneType maps
        /// it to the generated SipDeviceModel before the request.
        /// </summary>
        public enum PhoneType
        {
            PhoneA = 0,
            PhoneB = 1,
            PhoneC = 2,
            PhoneD = 3
        }

        /// <summary>
        /// Plain int status codes used in LoginResult.Status, as the second item returned by
        /// RetrieveTokensAsync and as the code carried by WebserviceException; callers compare them
        /// by value.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_CALL_OK = 0;
        public static readonly int WEBSERVICE_RETURN_VALUE_CALL_FAILED = 1;
        /// <summary>
        /// Thrown only by HandleSwaggerExceptionAsync after a successful refresh, to tell the
        /// caller the failed call can be repeated now that new tokens are in place.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED = 2;
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_CERTIFICATE = 3;
        /// <summary>
        /// INVALID_GRANT stands for rejected credentials, or in HandleSwaggerExceptionAsync for a
        /// failed refresh and password fallback; INVALID_SERVER stands for an endpoint that could
        /// not be found or reached, as classified in RetrieveTokensAsync.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_GRANT = 4;
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_SERVER = 5;

        /// <summary>
        /// Milliseconds after a successful refresh in which RefreshTokenAsync hands back the
        /// current tokens instead of asking again; with 5000, a 401 arriving 3 seconds after a
        /// refresh causes no new token request, one arriving 6 seconds after does.
        /// </summary>
        public static readonly int IGNORE_MILLIS_BECAUSE_RECENTLY_TOKEN_REFRESH = 5000;


        // "static" ist Absicht wegen allen instanzen auf einmal, da die GUI auf mehr als einer seite existiert :(
        private static SemaphoreSlim _saveAndActivateRedirectSettingsMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Makes RefreshTokenAsync run one call at a time across every instance, since the field is
        /// static; each exit path of that method releases it by hand rather than through a finally
        /// block.
        /// </summary>
        private static SemaphoreSlim _refreshTokenMutex = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Per instance and restarted only after a refresh or password fallback succeeds, so a
        /// stopped watch means this instance has not refreshed successfully yet and the skip window
        /// cannot apply.
        /// </summary>
        private readonly Stopwatch _ignoreRefreshStopwatch = new Stopwatch();

        /// <summary>
        /// Retries the delegate once, one second after it throws HttpRequestException, so a token
        /// request is sent at most twice; any other exception, or a second failure, goes straight
        /// to the caller's catch.
        /// </summary>
        private readonly AsyncRetryPolicy _retryPolicyAsync = Policy.Handle<HttpRequestException>()
                                                           .WaitAndRetryAsync(new[]
                                                           {
                                                           TimeSpan.FromSeconds(1),
                                                            });

        /// <summary>
        /// Same single one-second retry, but for SwaggerException, so an API call answered with 401
        /// is sent twice a second apart before HandleSwaggerExceptionAsync ever sees the error.
        /// </summary>
        private readonly AsyncRetryPolicy _retryPolicyMethodCallAsync = Policy.Handle<SwaggerException>()
                                                           .WaitAndRetryAsync(new[]
                                                           {
                                                           TimeSpan.FromSeconds(1),
                                                            });

        public Service()
        {
        }

        /// <summary>
        /// A null profile, a disabled proxy or a blank proxy address all lead to a plain HttpClient
        /// without a custom handler; only the proxy case builds an HttpClientHandler.
        /// </summary>
        public void Init(LoginProfile loginProfile)
        {

            if (loginProfile != null && loginProfile.UseHttpProxy && !string.IsNullOrWhiteSpace(loginProfile.HttpProxyAddress))
            {
                WebProxy proxy = new WebProxy()
                {
                    Address = new Uri(loginProfile.HttpProxyAddress + (loginProfile.HttpProxyPort > 0 ? ":" + Convert.ToString(loginProfile.HttpProxyPort) : string.Empty)),
                    BypassProxyOnLocal = false,
                    UseDefaultCredentials = false
                };

                // Credentials are attached only when a user name is present; a proxy password
                // without a user name is not used.
                if (!string.IsNullOrWhiteSpace(loginProfile.HttpProxyUsername))
                {
                    proxy.Credentials = new NetworkCredential(loginProfile.HttpProxyUsername, loginProfile.HttpProxyPassword);
                }

                HttpClientHandler httpClientHandler = new HttpClientHandler()
                {
                    Proxy = proxy
                };
                _httpClient = new HttpClient(httpClientHandler);
            }
            else
            {
                _httpClient = new HttpClient();
            }

            // The generated Client receives the same HttpClient instance, which is how bearer
            // headers set later on _httpClient reach every API call; its base URL is BaseUrl
            // followed directly by RestServicePath.
            _swaggerClient = new Client(_httpClient);
            _swaggerClient.BaseUrl = BaseUrl + RestServicePath;
            _swaggerClient.UAProductName = WebUtility.UrlEncode(UAProductName);
            _swaggerClient.UAProductVersion = UAProductVersion;
            _swaggerClient.UAComment = UAComment;
        }

        /// <summary>
        /// Computed from BaseUrl on each call, so a BaseUrl change after Init affects endpoints
        /// derived later, while the API base URL keeps the value Init copied.
        /// </summary>
        private void GetEndpoints(out string tokenEndpoint, out string revokeEndpoint)
        {
            string baseUrl = BaseUrl;
            tokenEndpoint = baseUrl + "auth/realms/teamsip/protocol/openid-connect/token";
            revokeEndpoint = baseUrl + "auth/realms/teamsip/protocol/openid-connect/revoke";
        }

        /// <summary>
        /// Must follow Init, because it sets the bearer header on _httpClient. It stores the
        /// profile's credentials, device id and tokens in the fields, then either uses the stored
        /// access token or runs a password grant when none is stored.
        /// </summary>
        internal async Task<LoginResult> ConnectAsync(LoginProfile loginProfile, object userdata)
        {
            log.Debug("ConnectAsync");
            GetEndpoints(out _tokenEndpoint, out _revokeEndpoint);
            _username = loginProfile.LoginUsername;
            _password = loginProfile.Password;
            _deviceId = loginProfile.DeviceId;
            _accessToken = loginProfile.AccessToken;
            _refreshToken = loginProfile.RefreshToken;

            LoginResult loginResult = new LoginResult()
            {
                Userdata = userdata
            };
            // Only a blank access token triggers a network request; a non-blank one is taken as it
            // is and is only found to be stale when a later API call gets a 401 and the refresh
            // path runs.
            if (string.IsNullOrWhiteSpace(_accessToken))
            {
                Tuple<string, int> retValue = await RetrieveTokensAsync(_username, _password);
                if (retValue.Item2 == WEBSERVICE_RETURN_VALUE_CALL_OK)
                {
                    // RetrieveTokensAsync leaves the HttpClient headers alone, so the bearer token
                    // is put on here after a successful grant.
                    _httpClient.SetBearerToken(_accessToken);
                    loginResult.AccessToken = _accessToken;
                    loginResult.RefreshToken = _refreshToken;
                    loginResult.Status = WEBSERVICE_RETURN_VALUE_CALL_OK;
                }
                else if (retValue.Item2 == WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                {
                    loginResult.Status = WEBSERVICE_RETURN_VALUE_INVALID_GRANT;
                }
                else if (retValue.Item2 == WEBSERVICE_RETURN_VALUE_INVALID_SERVER)
                {
                    loginResult.Status = WEBSERVICE_RETURN_VALUE_INVALID_SERVER;
                }
                else
                {
                    // For CALL_FAILED, Item1 is empty in both failure paths of
                    // RetrieveTokensAsync, so AccessToken ends up as an empty string with the
                    // failure code in Status.
                    loginResult.AccessToken = retValue.Item1;
                    loginResult.Status = retValue.Item2;
                }
            }
            else
            {
                _httpClient.SetBearerToken(_accessToken);
                loginResult.AccessToken = _accessToken;
                loginResult.RefreshToken = _refreshToken;
                loginResult.Status = WEBSERVICE_RETURN_VALUE_CALL_OK;
            }
            return loginResult;
        }

        /// <summary>
        /// Accepts a server certificate only when the TLS check reported no policy errors;
        /// otherwise it writes the error flags to the console and rejects it.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                Console.WriteLine($"Certificate error: {sslPolicyErrors}");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Runs an OAuth password grant against _tokenEndpoint and stores the returned pair in the
        /// fields. The second tuple item is a status code; the first holds an error message only
        /// when the endpoint was classed as unreachable, and is empty otherwise.
        /// </summary>
        private async Task<Tuple<string, int>> RetrieveTokensAsync(string username, string password)
        {
            try
            {
                await _retryPolicyAsync.ExecuteAsync(async () =>
                {
                    var response = await _httpClient.RequestPasswordTokenAsync(new PasswordTokenRequest
                    {
                        Address = _tokenEndpoint,
                        ClientId = _clientId,
                        UserName = username,
                        Password = password,
                        Parameters = { { "device_id", _deviceId } }
                    }).ConfigureAwait(false);

                    // An error response becomes an HttpRequestException so the retry policy treats
                    // it like a transport failure; a wrong password is therefore sent twice, a
                    // second apart, before the catch below sees it.
                    if (response.IsError)
                    {
                        throw new HttpRequestException(response.Error, response.Exception);
                    }

                    // The fields are written only after a non-error response, so a failed grant
                    // leaves the previous tokens in place.
                    _accessToken = response.AccessToken;
                    _refreshToken = response.RefreshToken;
                });
            }
            catch (HttpRequestException httpRequestException)
            {
                log.Error("unable requesting access token");
                int retValue = WEBSERVICE_RETURN_VALUE_CALL_FAILED;
                string responseString = string.Empty;
                // The exception message here is the token response's Error text, compared with the
                // exact string Unauthorized; any other text, including other casing, falls through
                // to the inner-exception scan.
                if (httpRequestException.Message == "Unauthorized")
                {
                    retValue = WEBSERVICE_RETURN_VALUE_INVALID_GRANT;
                }
                else
                {
                    // Walks the whole chain of inner exceptions without stopping, so when several
                    // match, the deepest one's message is kept. A WebException anywhere in the
                    // chain, or a socket error meaning host not found, unreachable or down, marks
                    // the server invalid; other socket errors keep CALL_FAILED.
                    for (Exception ex = httpRequestException.InnerException; ex != null; ex = ex.InnerException)
                    {
                        if (ex is WebException)
                        {
                            retValue = WEBSERVICE_RETURN_VALUE_INVALID_SERVER;
                            responseString = ex.Message;
                        }
                        else if (ex is SocketException socketException)
                        {
                            if (socketException.SocketErrorCode == SocketError.HostNotFound || socketException.SocketErrorCode == SocketError.HostUnreachable || socketException.SocketErrorCode == SocketError.HostDown)
                            {
                                retValue = WEBSERVICE_RETURN_VALUE_INVALID_SERVER;
                                responseString = ex.Message;
                            }
                        }
                    }
                }
                log.Error(httpRequestException.Message);
                return new Tuple<string, int>(responseString, retValue);
            }
            catch (Exception e)
            {
                // Any exception other than HttpRequestException maps to CALL_FAILED with an empty
                // message; this method never rethrows, so callers only read the tuple.
                log.Error("unable requesting access token", e);
                return new Tuple<string, int>("", WEBSERVICE_RETURN_VALUE_CALL_FAILED);
            }
            // Reached only when the retry block finished without throwing, which means the token
            // fields now hold the new pair.
            return new Tuple<string, int>("", WEBSERVICE_RETURN_VALUE_CALL_OK);
        }

        /// <summary>
        /// Returns (success, access token, refresh token) while holding the static semaphore for
        /// the whole run: it first skips the request when this instance refreshed within the skip
        /// window, then tries the refresh token, then falls back to a password grant.
        /// </summary>
        private async Task<Tuple<bool, string, string>> RefreshTokenAsync()
        {
            await _refreshTokenMutex.WaitAsync();
            // Lets several calls that got 401 at the same time share one refresh: the first sends
            // the request and restarts the stopwatch, the others wait on the semaphore and then
            // return the new pair at once. Example: three parallel calls fail, one refresh request
            // goes out, two return without one.
            if (_ignoreRefreshStopwatch.IsRunning && _ignoreRefreshStopwatch.ElapsedMilliseconds <= IGNORE_MILLIS_BECAUSE_RECENTLY_TOKEN_REFRESH)
            {
                log.Info("Token recently refreshed. Ignore refreshing token");
                _refreshTokenMutex.Release();
                return new Tuple<bool, string, string>(true, _accessToken, _refreshToken);
            }
            // With no refresh token there is no password fallback; failure is reported at once,
            // which HandleSwaggerExceptionAsync turns into INVALID_GRANT.
            if (string.IsNullOrEmpty(_refreshToken))
            {
                log.Error("refresh token is empty");
                _refreshTokenMutex.Release();
                return new Tuple<bool, string, string>(false, "", "");
            }

            log.DebugEx(1, "RefreshTokenAsync");
            try
            {
                await _retryPolicyAsync.ExecuteAsync(async () =>
                {
                    var response = await _httpClient.RequestRefreshTokenAsync(new RefreshTokenRequest
                    {
                        Address = _tokenEndpoint,
                        ClientId = _clientId,
                        RefreshToken = _refreshToken,
                        Parameters = { { "device_id", _deviceId } }
                    }).ConfigureAwait(false);

                    if (response.IsError)
                    {
                        throw new HttpRequestException(response.Error, response.Exception);
                    }

                    // The new access token goes onto the shared HttpClient as soon as the response
                    // arrives, so API calls made after this use it.
                    _httpClient.SetBearerToken(response.AccessToken);
                    _accessToken = response.AccessToken;
                    _refreshToken = response.RefreshToken;
                });
            }
            catch (Exception e)
            {
                // Any failure of the refresh, after its one retry, falls back to the stored user
                // name and password; only when that grant also fails does the method report
                // failure.
                log.Error("unable refreshing token", e);
                log.Info("retry with username/password");
                Tuple<string, int> retValue = await RetrieveTokensAsync(_username, _password);
                if (retValue.Item2 == WEBSERVICE_RETURN_VALUE_CALL_OK)
                {
                    _httpClient.SetBearerToken(_accessToken);
                }
                else
                {
                    _refreshTokenMutex.Release();
                    return new Tuple<bool, string, string>(false, "", "");
                }
            }
            // Restarted on both success paths, refresh or password fallback, which opens the
            // window in which further refresh requests from this instance are skipped.
            _ignoreRefreshStopwatch.Restart();
            _refreshTokenMutex.Release();
            return new Tuple<bool, string, string>(true, _accessToken, _refreshToken);
        }

        /// <summary>
        /// Exchanges a given refresh token for an access token without touching the stored tokens,
        /// the bearer header or the stopwatch, and returns an empty string for empty input or any
        /// failure. It computes its own endpoint, so only Init has to have run; the refresh token
        /// in the response is dropped.
        /// </summary>
        public async Task<string> GetAccessTokenWithRefreshTokenAsync(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return string.Empty;
            }
            log.DebugEx(1, "GetAccessTokenWithRefreshTokenAsync");

            string accessToken = string.Empty;
            string tokenEndpoint, revokeEndpoint;
            GetEndpoints(out tokenEndpoint, out revokeEndpoint);
            try
            {
                await _retryPolicyAsync.ExecuteAsync(async () =>
                {
                    var response = await _httpClient.RequestRefreshTokenAsync(new RefreshTokenRequest
                    {
                        Address = tokenEndpoint,
                        ClientId = _clientId,
                        RefreshToken = refreshToken,
                        Parameters = { { "device_id", _deviceId } }
                    }).ConfigureAwait(false);

                    // Error responses are not thrown here, so they are not retried and simply
                    // leave accessToken empty.
                    if (!response.IsError)
                    {
                        accessToken = response.AccessToken;
                    }
                });
            }
            catch (Exception e)
            {
                log.Error("unable refreshing token", e);
            }
            return accessToken;
        }

        /// <summary>
        /// Never returns normally: each path ends in a WebserviceException, so the wrapper that
        /// awaits it propagates that exception instead of returning its default result. A 401 leads
        /// to a refresh attempt; any other status code gives CALL_FAILED.
        /// </summary>
        private async Task HandleSwaggerExceptionAsync(SwaggerException e)
        {
            log.DebugEx(1, "SwaggerException occurred");
            if (e.StatusCode == 401)
            {
                log.DebugEx(1, "Try refreshing token");
                var retValue = await RefreshTokenAsync();
                if (retValue.Item1)
                {
                    // The new tokens travel in the exception as (access, refresh) so the caller
                    // can store them; the original call is not repeated here.
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED, new Tuple<string, string>(retValue.Item2, retValue.Item3));
                }
                else
                {
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_INVALID_GRANT, null);
                }
            }
            else
            {
                throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED, null);
            }
        }

        /// <summary>
        /// Revokes the current refresh token at the revoke endpoint and only logs a failure. The
        /// token fields and the bearer header stay as they are, and nothing happens when Init has
        /// not run.
        /// </summary>
        public async Task LogoutAsync(CancellationToken cancellationToken)
        {
            if (_httpClient != null)
            {
                try
                {
                    // This policy retries only on SwaggerException, so a revoke failure of any
                    // other kind goes straight to the catch without a second attempt.
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        await _httpClient.RevokeTokenAsync(new TokenRevocationRequest
                        {
                            Address = _revokeEndpoint,
                            Token = _refreshToken,
                            TokenTypeHint = "refresh_token",
                            ClientId = _clientId
                        }, cancellationToken).ConfigureAwait(false);
                    });

                }
                catch (Exception e)
                {
                    log.Error("error revoking token", e);
                }
            }
        }

        /// <summary>
        /// Every API wrapper below works the same way. It returns null, false or nothing when Init
        /// has not run, or when a call failed with a non-Swagger exception; DeleteVoicemessageAsync,
        /// SaveProvisionedSettingsAsync and SaveProvisionedQuickDiallingsAsync throw a CALL_FAILED
        /// WebserviceException for the latter instead. Swagger errors are not
        /// returned; they always come out as a WebserviceException from
        /// HandleSwaggerExceptionAsync.
        /// </summary>
        public async Task<ICollection<ParticipantResponse>> FindParticipantsAsync(string number, CancellationToken cancellationToken)
        {
            // The result is assigned inside the retried delegate, so when the first attempt fails
            // and the second succeeds, the second result is what is returned; it stays null when
            // no attempt succeeds.
            ICollection<ParticipantResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindParticipantsAsync(number, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    // Awaiting the handler rethrows its WebserviceException out of this method, so
                    // the return below is never reached for Swagger errors.
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<AuthenticationInfoResponse> GetAuthInfoAsync(CancellationToken cancellationToken)
        {
            AuthenticationInfoResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetAuthenticationInfoAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<UserInfoRepresentation> GetUserInfoAsync(CancellationToken cancellationToken)
        {
            UserInfoRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetUserInfoAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<ParticipantInfoResponse> GetParticipantInfoAsync(CancellationToken cancellationToken)
        {
            ParticipantInfoResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetParticipantInfoAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Neither hoursBack nor numberItems is checked here; both pass through unchanged, as does
        /// the type filter.
        /// </summary>
        public async Task<ICollection<CallHistoryResponse>> GetCallHistoryAsync(IEnumerable<CallHistoryRequestTypeFilter> callType, int hoursBack, int numberItems, CancellationToken cancellationToken)
        {
            ICollection<CallHistoryResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindCallHistoriesAsync(callType, hoursBack, numberItems, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Paging, sorting and every filter pass through unchanged; nullable values not given reach
        /// the generated call as null, with no defaults added here.
        /// </summary>
        public async Task<PageResponseCallerHistoryListEntryRepresentation> ListCallHistoriesAsync(int customerId, int? page, int? size, IEnumerable<string> sort, string searchText, IEnumerable<CallerHistorySearchFilterAttributeRepresentation> searchAttributes, IEnumerable<CallHistoryTypeRepresentation> typeFilters, string callTimeFrom, string callTimeTill, int? sectionId, int? sipId, bool? callDurationGreaterThanZero, CancellationToken cancellationToken)
        {
            PageResponseCallerHistoryListEntryRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.ListCallHistoriesAsync(customerId, page, size, sort, searchText, searchAttributes, typeFilters, callTimeFrom, callTimeTill, sectionId, sipId, callDurationGreaterThanZero, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }


        /// <summary>
        /// A null queueId is passed on as null; this method does no filtering of its own.
        /// </summary>
        public async Task<ICollection<VoiceMessageResponse>> GetVoicemessagesAsync(int? queueId, CancellationToken cancellationToken)
        {
            ICollection<VoiceMessageResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindVoiceMessagesAsync(queueId, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// The generated call yields a collection of byte arrays; only the first is returned, and
        /// null comes back when the call failed or the collection is empty.
        /// </summary>
        public async Task<byte[]> GetVoicemessageDataAsync(long voiceMessageId, CancellationToken cancellationToken)
        {
            ICollection<byte[]> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetVoiceMessageDataAsync(voiceMessageId, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }

            return result?.FirstOrDefault();
        }

        public async Task SetVoicemessageReadAsync(long voicemessageId, bool read, CancellationToken cancellationToken)
        {
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // The id goes into both the request body and the path argument; the
                        // request is rebuilt on each attempt because it is created inside the
                        // delegate.
                        VoiceMessageUpdateRequest voiceMessageUpdateRequest = new VoiceMessageUpdateRequest();
                        voiceMessageUpdateRequest.Id = voicemessageId;
                        voiceMessageUpdateRequest.Read = read;
                        await _swaggerClient.UpdateVoiceMessageReadFlagsAsync(voicemessageId, voiceMessageUpdateRequest, cancellationToken).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Having no return value, this wrapper can report a failure only through the exception
        /// thrown from one of its two catch blocks.
        /// </summary>
        public async Task DeleteVoicemessageAsync(long voicemessageId, CancellationToken cancellationToken)
        {
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        await _swaggerClient.DeleteVoiceMessageAsync(voicemessageId, cancellationToken).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                    log.Error("unable deleting voice message", e);
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED, null);
                }
            }
        }

        public async Task SetCallhistoryFlagsAsync(long callHistoryId, bool invisible, bool read, CancellationToken cancellationToken)
        {
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Both flags are set in every request, so the values given for invisible
                        // and read are sent together even when only one of them is meant to
                        // change.
                        CallHistoryUpdateRequest callHistoryUpdateRequest = new CallHistoryUpdateRequest();
                        callHistoryUpdateRequest.Read = read;
                        callHistoryUpdateRequest.Invisible = invisible;
                        await _swaggerClient.UpdateCallHistoryFlagsAsync(callHistoryId, callHistoryUpdateRequest, cancellationToken).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
        }
        /// <summary>
        /// Maps each PhoneType to the SipDeviceModel member of the same name; any other integer
        /// cast to PhoneType misses every case and maps to PhoneA.
        /// </summary>
        private static SipDeviceModel TranslatePhoneType(PhoneType phoneType)
        {
            switch (phoneType)
            {
                case PhoneType.PhoneA:
                    return SipDeviceModel.PhoneA;
                case PhoneType.PhoneB:
                    return SipDeviceModel.PhoneB;
                case PhoneType.PhoneC:
                    return SipDeviceModel.PhoneC;
                case PhoneType.PhoneD:
                    return SipDeviceModel.PhoneD;
            }
            return SipDeviceModel.PhoneA;
        }

        public async Task<ICollection<QuickDiallingResponse>> GetQuickDiallingsAsync(PhoneType phoneType, CancellationToken cancellationToken)
        {
            ICollection<QuickDiallingResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // The phone type is translated on each attempt, so an out-of-range value
                        // is sent as PhoneA.
                        var retValue = await _swaggerClient.FindQuickDiallingsAsync(TranslatePhoneType(phoneType), cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Takes no phone type, unlike GetQuickDiallingsAsync, and passes only the cancellation
        /// token.
        /// </summary>
        public async Task<ICollection<QuickDiallingResponse>> GetProvisionedQuickDiallingsAsync(CancellationToken cancellationToken)
        {
            ICollection<QuickDiallingResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindProvisionedQuickDiallingsAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task SaveProvisionedQuickDiallingsAsync(ICollection<ProvisionedQuickDiallingRequest> quickDiallings, CancellationToken cancellationToken)
        {
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // The caller's collection is wrapped in a new request on each attempt and
                        // sent as is; null or empty collections are not checked here.
                        ProvisionedQuickDiallingsRequest request = new ProvisionedQuickDiallingsRequest();
                        request.ProvisionedQuickDiallings = quickDiallings;
                        await _swaggerClient.SaveProvisionedQuickDiallingsAsync(request, cancellationToken).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                    log.Error("unable saving provisioned quick diallings", e);
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED, null);
                }
            }
        }

        public async Task<ICollection<ProvisionSettingResponse>> GetProvisionedSettingsAsync(CancellationToken cancellationToken)
        {
            ICollection<ProvisionSettingResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Asks only for settings of type Setting, whereas
                        // GetAllProvisionedSettingsAsync below asks for the whole container.
                        var retValue = await _swaggerClient.FindProvisionSettingsAsync(ProvisionSettingModelSettingType.Setting, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<ProvisionSettingContainerResponse> GetAllProvisionedSettingsAsync(CancellationToken cancellationToken)
        {
            ProvisionSettingContainerResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindAllProvisionedSettingsAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task SaveProvisionedSettingsAsync(ICollection<ProvisionSettingUpdateRequest> settings, CancellationToken cancellationToken)
        {
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        ProvisionSettingUpdatesRequest request = new ProvisionSettingUpdatesRequest();
                        request.ProvisionSettings = settings;
                        // Saves under the same Setting type that GetProvisionedSettingsAsync
                        // reads.
                        await _swaggerClient.SaveProvisionSettingsAsync(ProvisionSettingModelSettingType.Setting, request, cancellationToken).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                    log.Error("unable saving provisioned settings", e);
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED, null);
                }
            }
        }

        public async Task<ICollection<PhoneBookPrivateResponse>> GetPhonebookPrivateAsync(CancellationToken cancellationToken)
        {
            ICollection<PhoneBookPrivateResponse> result = null;
            try
            {
                await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                {
                    var retValue = await _swaggerClient.FindPhoneBookPrivateAsync(cancellationToken).ConfigureAwait(false);
                    result = retValue;
                });
            }
            catch (SwaggerException e)
            {
                await HandleSwaggerExceptionAsync(e);
            }
            catch (Exception e)
            {
            }
            return result;
        }

        /// <summary>
        /// retVal turns true only after the delete call returns without throwing, so false means
        /// the delete did not complete or ended in a non-Swagger error.
        /// </summary>
        public async Task<bool> DeletePhonebookPrivateAsync(int phoneBookId, CancellationToken cancellationToken)
        {
            bool retVal = false;
            try
            {
                await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                {
                    await _swaggerClient.DeletePhoneBookPrivateAsync(phoneBookId, cancellationToken).ConfigureAwait(false);
                    retVal = true;
                });
            }
            catch (SwaggerException e)
            {
                await HandleSwaggerExceptionAsync(e);
            }
            catch (Exception e)
            {
            }
            return retVal;
        }

        /// <summary>
        /// The caller's request object is sent unchanged on each attempt; the entry returned by the
        /// generated call is passed back, or null.
        /// </summary>
        public async Task<PhoneBookPrivateResponse> AddPhonebookPrivateAsync(PhoneBookPrivateRequest request, CancellationToken cancellationToken)
        {
            PhoneBookPrivateResponse retVal = null;
            try
            {
                await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                {
                    var retValue = await _swaggerClient.CreatePhoneBookPrivateAsync(request, cancellationToken).ConfigureAwait(false);
                    retVal = retValue;
                });
            }
            catch (SwaggerException e)
            {
                await HandleSwaggerExceptionAsync(e);
            }
            catch (Exception e)
            {
            }
            return retVal;
        }

        public async Task<PhoneBookPrivateResponse> UpdatePhonebookPrivateAsync(int id, PhoneBookPrivateRequest request, CancellationToken cancellationToken)
        {
            PhoneBookPrivateResponse retVal = null;
            try
            {
                // The same request object is sent again on the retry, so the caller should not
                // change it while the call is running.
                await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                {
                    var retValue = await _swaggerClient.UpdatePhoneBookPrivateAsync(id, request, cancellationToken).ConfigureAwait(false);
                    retVal = retValue;
                });
            }
            catch (SwaggerException e)
            {
                await HandleSwaggerExceptionAsync(e);
            }
            catch (Exception e)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Every search field is passed through, nulls included; this method requires none of them.
        /// </summary>
        public async Task<ICollection<PhoneBookGlobalResponse>> FindPhoneBookGlobalAsync(string city, string company, string firstName, string lastName, string phoneNumber, string simpleSearchExpression, CancellationToken cancellationToken)
        {
            ICollection<PhoneBookGlobalResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.FindPhoneBookGlobalsAsync(city, company, firstName, lastName, phoneNumber, simpleSearchExpression, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Reading takes no semaphore; only SaveAndActivateRedirectSettingsAsync is serialized.
        /// </summary>
        public async Task<ICollection<DialplanRedirectSettingResponse>> GetRedirectSettingsAsync(CancellationToken cancellationToken)
        {
            ICollection<DialplanRedirectSettingResponse> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetRedirectSettingsAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Holds the static redirect semaphore for the whole call, so saves from every instance run
        /// one after another. The finally block releases it even when HandleSwaggerExceptionAsync
        /// throws, and a 401 here waits for the refresh semaphore while still holding this one.
        /// </summary>
        public async Task<ICollection<DialplanRedirectSettingResponse>> SaveAndActivateRedirectSettingsAsync(DialplanRedirectSettingsRequest request, CancellationToken cancellationToken)
        {
            // The wait takes no cancellation token, so a cancelled caller still waits its turn
            // before the request sees the token.
            await _saveAndActivateRedirectSettingsMutex.WaitAsync();
            ICollection<DialplanRedirectSettingResponse> result = null;
            try
            {
                if (_swaggerClient != null)
                {
                    try
                    {
                        await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                        {
                            var retValue = await _swaggerClient.SaveAndActivateRedirectSettingsAsync(request, cancellationToken).ConfigureAwait(false);
                            result = retValue;
                        });
                    }
                    catch (SwaggerException e)
                    {
                        await HandleSwaggerExceptionAsync(e);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            finally
            {
                _saveAndActivateRedirectSettingsMutex.Release();
            }
            return result;
        }

        public async Task<VersionResponse> GetVersionInfoAsync(CancellationToken cancellationToken)
        {
            VersionResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.VersionAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// All client details are forwarded as given; preReleaseAccepted decides only the flag sent
        /// along.
        /// </summary>
        public async Task<ClientUpdateInfoResponse> GetClientUpdateInfoAsync(string clientOs, string clientOsVersion, string clientOsBuild, string clientVersion, bool preReleaseAccepted, CancellationToken cancellationToken)
        {
            ClientUpdateInfoResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.ClientUpdateInfoAsync(clientOs, clientOsVersion, clientOsBuild, clientVersion, preReleaseAccepted, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when no agent info came back; otherwise a tuple of the Agent flag and a new
        /// dictionary copied from AdditionalProperties, so changes the caller makes to it do not
        /// reach the response object.
        /// </summary>
        public async Task<Tuple<bool, IDictionary<string, object>>> GetAgentInfoAsync(CancellationToken cancellationToken)
        {
            AgentInfo result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.GetAgentStatusAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            // A failed or skipped call leaves result null, and then the whole tuple, not just its
            // parts, is null.
            if (result == null)
            {
                return null;
            }
            IDictionary<string, object> retValue1 = new Dictionary<string, object>();
            foreach (var val in result.AdditionalProperties)
            {
                retValue1.Add(val);
            }

            return new Tuple<bool, IDictionary<string, object>>(result.Agent, retValue1);
        }

        public async Task<ICollection<QueueLiveAndAgentStatus>> GetQueueStatusAsync(int queueId, CancellationToken cancellationToken)
        {
            ICollection<QueueLiveAndAgentStatus> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    // A positive queueId asks for that queue through the V2 call and wraps the
                    // single answer in a one-element list; zero or a negative id asks for all
                    // queues. Example: queueId 12 gives a list of one, queueId 0 gives the list
                    // from the all-queues call.
                    if (queueId > 0)
                    {
                        await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                        {
                            var retValue = await _swaggerClient.GetQueueStatusForCurrentAgentV2Async(queueId, cancellationToken).ConfigureAwait(false);
                            result = new List<QueueLiveAndAgentStatus> { retValue };
                        });
                    }
                    else
                    {
                        await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                        {
                            var retValue = await _swaggerClient.GetAllQueueStatusForCurrentAgentAsync(cancellationToken).ConfigureAwait(false);
                            result = retValue;
                        });
                    }
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<ICollection<QueueLiveAndAgentStatus>> SetQueueStatusAsync(int queueId, AgentStatus status, CancellationToken cancellationToken)
        {
            ICollection<QueueLiveAndAgentStatus> result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    // Same split as GetQueueStatusAsync: a positive id sets the status for that
                    // one queue, zero or below sets it for every queue of the current agent.
                    if (queueId > 0)
                    {
                        await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                        {
                            var retValue = await _swaggerClient.SetQueueStatusForCurrentAgentV2Async(queueId, status, cancellationToken).ConfigureAwait(false);
                            result = new List<QueueLiveAndAgentStatus> { retValue };
                        });
                    }
                    else
                    {
                        await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                        {
                            var retValue = await _swaggerClient.SetAllQueueStatusForCurrentAgentAsync(status, cancellationToken).ConfigureAwait(false);
                            result = retValue;
                        });
                    }
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<bool> SendSmsAsync(string recipient, string text, CancellationToken cancellationToken)
        {
            SmsSendResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Built inside the delegate, so a retry sends a fresh request with the
                        // same recipient and text.
                        SmsSendRequest smsSendRequest = new SmsSendRequest()
                        {
                            Recipient = recipient,
                            Text = text
                        };
                        var retValue = await _swaggerClient.SendSmsAsync(smsSendRequest, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            // True only when a response arrived and its Sent value is true; a missing Sent value
            // counts as false.
            return result != null && result.Sent.GetValueOrDefault() == true;
        }

        public async Task<bool> MakeCtiCallAsync(string ctiDevice, string targetNumber, CancellationToken cancellationToken)
        {
            VoipCtiCallResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // ctiDevice is sent as the request's OwnNumber, targetNumber as the number
                        // to call.
                        VoipCtiCallRequest voipCtiCallRequest = new VoipCtiCallRequest()
                        {
                            OwnNumber = ctiDevice,
                            TargetNumber = targetNumber
                        };
                        var retValue = await _swaggerClient.MakeCtiCallAsync(voipCtiCallRequest, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            // True only for a response whose Success equals true; no response, or any other value,
            // gives false.
            return result != null && result.Success == true;
        }

        public async Task<CallInfoResponse> GetCallInfoAsync(string extension, CancellationToken cancellationToken)
        {
            CallInfoResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // The extension is passed through unchanged; a null result means no answer
                        // or a non-Swagger error.
                        var retValue = await _swaggerClient.GetCallInfoAsync(extension, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<ClientStatusRepresentation> GetClientStatusAsync(CancellationToken cancellationToken)
        {
            ClientStatusRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Like every wrapper here, a 401 from this call goes through the refresh
                        // path and surfaces as a WebserviceException.
                        var retValue = await _swaggerClient.GetClientStatusAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<bool> HasVoicemailboxAsync(CancellationToken cancellationToken)
        {
            VoiceMailConfigurationAvailabilityResponse result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.IsVoiceMailConfigurationAvailableAsync(cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            // A failed or skipped check returns false, the same as a mailbox without
            // configuration, so callers cannot tell the two apart.
            return result != null && result.ConfigurationAvailable;
        }

        public async Task<QuickLoginCredentialsRepresentation> ResolveQuickLoginCodeAsync(string loginCode, CancellationToken cancellationToken)
        {
            QuickLoginCredentialsRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    // Built once outside the delegate and reused on the retry; it carries the
                    // class's client id, an empty display name and UserAgentString as computed at
                    // this point.
                    QuickLoginResolveRepresentation quickLoginResolveRepresentation = new QuickLoginResolveRepresentation()
                    {
                        Code = loginCode,
                        ClientId = _clientId,
                        ClientDisplayName = string.Empty,
                        UserAgent = UserAgentString
                    };
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        var retValue = await _swaggerClient.ResolveQuickLoginCodeAsync(quickLoginResolveRepresentation, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<CallerHistoryInfoRepresentation> FindQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CancellationToken cancellationToken)
        {
            CallerHistoryInfoRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Both ids pass through unchanged to select the entry for that customer.
                        var retValue = await _swaggerClient.FindQueueLogEntryInfoAsync(customerId, queueCallLogId, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<CallerHistoryInfoRepresentation> UpdateQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CallerHistoryInfoRepresentation body, CancellationToken cancellationToken)
        {
            CallerHistoryInfoRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Sends body for the given customer and queue call log id and returns what
                        // the generated call gives back, or null.
                        var retValue = await _swaggerClient.UpdateQueueLogEntryInfoAsync(customerId, queueCallLogId, body, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<CallerHistoryInfoRepresentation> CreateQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CallerHistoryInfoRepresentation body, CancellationToken cancellationToken)
        {
            CallerHistoryInfoRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Same arguments as the update above, but calls the create operation; the
                        // same body object is sent again on the retry.
                        var retValue = await _swaggerClient.CreateQueueLogEntryInfoAsync(customerId, queueCallLogId, body, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<PageResponseQueueCallHistoryListEntryRepresentation> FindQueueLogEntriesAsync(int customerId, int? page, int? size, IEnumerable<string> sort, string searchText, IEnumerable<SearchTextAttributeRepresentation> searchAttributes, string callTimeFrom, string callTimeTill, int? sectionId, int? agentUseraccountId, IEnumerable<int> queueIds, IEnumerable<QueueCallStatusRepresentation> statusSet, IEnumerable<CallerHistoryInfoCallbackStatusRepresentation> callbackStatusSet, CancellationToken cancellationToken)
        {
            PageResponseQueueCallHistoryListEntryRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Paging, sorting and all filter sets pass through unchanged; null values
                        // reach the generated call as null.
                        var retValue = await _swaggerClient.FindQueueLogEntriesAsync(customerId, page, size, sort, searchText, searchAttributes, callTimeFrom, callTimeTill, sectionId, agentUseraccountId, queueIds, statusSet, callbackStatusSet, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        public async Task<QueueCallHistoryListEntryRepresentation> FindQueueLogEntryAsync(int customerId, int queueCallLogId, CancellationToken cancellationToken)
        {
            QueueCallHistoryListEntryRepresentation result = null;
            if (_swaggerClient != null)
            {
                try
                {
                    await _retryPolicyMethodCallAsync.ExecuteAsync(async () =>
                    {
                        // Looks up a single list entry by customer and queue call log id; null
                        // means no answer or a non-Swagger error.
                        var retValue = await _swaggerClient.FindQueueLogEntryAsync(customerId, queueCallLogId, cancellationToken).ConfigureAwait(false);
                        result = retValue;
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }
    }
}
