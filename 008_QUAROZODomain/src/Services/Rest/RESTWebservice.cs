/*
 * Wraps a REST client (the Service type) for a telephony client and turns its response models into
 * the app's domain models: contacts, call history, voicemail, speed dials, provisioned settings,
 * call forwarding, call-center queues and queue call logs. LoginAsync must run first. It
 * configures the shared Service, stores the server's API version on ApplicationBaseX and connects,
 * and every later call reuses that Service. Most calls run inside Task.Run, block on the
 * application's login wait handle, check cancellation once, call the matching Service method and
 * map the answer. Apart from the quick-login lookup, every Task.Run-based call handles
 * WebserviceException the same way: a refresh-needed code saves the new tokens and retries once,
 * an invalid-grant code raises a login-failed event, and any other code is logged. Activating a
 * forwarding profile can also be queued through the AsyncQueue base class.
 */
using PluginBase;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.AutoUpdate;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.NewFramework.ExtensionMethods;
using QUAROZO.Utilities;
using SfTechGrp.Utils.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace QUAROZO.Domain.Services.Rest
{
    /// <summary>
    /// Holds one configured Service and exposes it to the app as awaitable calls. It derives from
    /// AsyncQueue&lt;Func&lt;Task&gt;&gt;, so queued work items are delegates that
    /// HandleQueuedObjectAsync simply awaits. The constructor is private and instances come through
    /// Instance, so every caller shares the same Service, base URL and tokens.
    /// </summary>
    public class RESTWebservice : AsyncQueue<Func<Task>>
    {
        /// <summary>
        /// Class-wide logger keyed on this type. Debug lines mark the entry into each call, and
        /// error lines mark calls that failed or failed again after a token refresh.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared application state that this class reads and writes. RESTVersion is set by
        /// LoginAsync and checked by the version-gated calls. WebserviceLoginWaitHandle is blocked
        /// on before most calls. EVENTS is used to report login failures, refreshed tokens and
        /// errors shown to the user.
        /// </summary>
        private ApplicationBaseX _applicationBase;
        /// <summary>
        /// The single REST client used by every call except ResolveQuickLoginCodeAsync. It gets its
        /// base URL, path and user-agent parts only when LoginAsync sets them and calls Init, so
        /// LoginAsync must run before the other calls send anything.
        /// </summary>
        private Service _service = new Service();

        /// <summary>
        /// Service path segment handed both to the shared Service in LoginAsync and to the
        /// temporary Service in ResolveQuickLoginCodeAsync, so both address the same REST root.
        /// </summary>
        private readonly string _restServicePath = "teamsiprestservice";

        /// <summary>
        /// Private, so instances come only from the Singleton helper. It captures the application
        /// base once and starts the queue processing provided by AsyncQueue, which later hands
        /// queued delegates to HandleQueuedObjectAsync.
        /// </summary>
        private RESTWebservice()
        {
            _applicationBase = ApplicationBaseX.Instance();

            BeginQueueing();
        }

        /// <summary>
        /// Returns the process-wide instance held by Singleton&lt;RESTWebservice&gt;. This is the
        /// only way to obtain one, because the constructor is private.
        /// </summary>
        public static RESTWebservice Instance()
        {
            return Singleton<RESTWebservice>.Instance;
        }
        
        /// <summary>
        /// Writes the access and refresh tokens that a refresh produced into the current login
        /// profile and saves the profile. When no profile is current, nothing is stored, and the
        /// calling method still goes on to its single retry.
        /// </summary>
        private void SaveNewLoginTokens(string accessToken, string refreshToken)
        {
            LoginProfile loginProfile = LoginProfile.GetCurrentLoginProfile();
            if (loginProfile != null)
            {
                loginProfile.AccessToken = accessToken;
                loginProfile.RefreshToken = refreshToken;
                loginProfile.Save();
            }
        }

        /// <summary>
        /// Reports a rejected grant to the app as a login failure with an empty message and the
        /// InvalidGrant code. Every caller returns its default result right after this, with no
        /// retry.
        /// </summary>
        private void HandleInvalidGrant()
        {
            _applicationBase.EVENTS.RaiseLoginFailed(new LoginFailedEventArgs("", WebserviceCallErrorCode.InvalidGrant));
        }

        private string BuildServerUrl(string address)
        {
            string serverAddress = address;
            // IndexOf searches the whole string, not only its start, so an address that contains
            // either scheme text later on gets no prefix.
            if (serverAddress.IndexOf("http://") == -1 && serverAddress.IndexOf("https://") == -1)
            {
                serverAddress = "https://" + serverAddress;
            }
            // Runs after the prefix step so that an address given with plain http is forced to
            // https as well. Replace changes every occurrence, not just the first.
            serverAddress = serverAddress.Replace("http://", "https://");
            // The string cannot be empty here, because an empty input gained the https prefix
            // above, so Length - 1 is a valid index.
            if (serverAddress.Substring(serverAddress.Length - 1) != "/")
            {
                serverAddress += "/";
            }

            return serverAddress;
        }

        /// <summary>
        /// Prepares the shared Service for a login profile and connects. The order matters. Base
        /// URL, path and user-agent parts must be set before Init. The API version is fetched next
        /// and stored on the application base, because the version-gated calls read it from there.
        /// Only then does ConnectAsync log in and produce the result. If the version request fails,
        /// RESTVersion becomes null, and the gated calls later return null or false without calling
        /// the server.
        /// </summary>
        internal async Task<LoginResult> LoginAsync(LoginProfile loginProfile, object userdata, CancellationToken cancellationToken)
        {
            // Push properties from ApplicationServiceInstance to REST API Service
            _service.BaseUrl = BuildServerUrl(loginProfile.Server);  
            _service.RestServicePath = _restServicePath;
            // User-agent parts sent by the Service: a fixed product name, the app version from
            // Utils, and a comment built by Utils.
            _service.UAProductName = "TeamSIPWin";
            _service.UAProductVersion = Utils.Version;
            _service.UAComment = Utils.BuildUserAgentComment();

            // Initialisiere den HTTP Client
            _service.Init(loginProfile);

            // Lade RESTVersion
            _applicationBase.RESTVersion = await GetVersionInfoAsync(cancellationToken);

            // Melde am Web Service an
            return await _service.ConnectAsync(loginProfile, userdata);
        }

        /// <summary>
        /// Passes the logout straight to the shared Service. Unlike the data calls, it does not
        /// wait on the login handle, does not check cancellation itself and does not catch
        /// WebserviceException, so failures reach the caller.
        /// </summary>
        public async Task LogoutAsync(CancellationToken cancellationToken)
        {
            // Melde vom Web Service ab
            await _service.LogoutAsync(cancellationToken);
        }

        /// <summary>
        /// Looks up participants matching a number and returns them as contacts. Each contact keeps
        /// only its external numbers and its numbers whose type has the enum's default value.
        /// Returns null when cancelled after the login wait, and an empty list when the server
        /// returns nothing or the call fails for any reason other than a successful refresh.
        /// isRetrying is for internal use: callers leave it false, and the method passes true for
        /// its own single retry.
        /// </summary>
        public async Task<ICollection<ContactNextGeneration>> FindParticipantsAsync(string number, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // The work runs on the thread pool because the login wait below blocks a thread. The
            // caller's thread is not held while login is still pending.
            return await Task.Run(async () =>
            {
                ICollection<ContactNextGeneration> participants = new List<ContactNextGeneration>();

                // Blocks with no timeout until the application signals the wait handle. If it is
                // never signalled, this call keeps waiting.
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                // Cancellation is checked only here, after the wait. Once the request has been
                // sent, the token takes effect only through the Service call it is passed to.
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("FindParticipantsAsync");

                try
                {
                    // ConfigureAwait(false) lets the mapping below continue on any pool thread,
                    // since it needs no particular context.
                    ICollection <ParticipantResponse> findParticipants = await _service.FindParticipantsAsync(number, cancellationToken)
                                                                                .ConfigureAwait(false);

                    if (findParticipants != null)
                    {
                        foreach (ParticipantResponse current in findParticipants)
                        {
                            // The participant's Id becomes the contact identifier. Email, first
                            // and last name and the IM address are copied as received, and phone
                            // numbers are added below after filtering.
                            ContactNextGeneration p = new ContactNextGeneration(current.Id)
                            {
                                Email = current.Email,
                                Firstname = current.FirstName,
                                Lastname = current.LastName,
                                Jid = current.ImAddress
                            };
                            p.Numbers = new ObservableCollection<ContactNumber>();
                            // current.Numbers is enumerated without a null check, so the server
                            // must send a list, possibly empty, for every participant.
                            foreach (ParticipantNumber num in current.Numbers)
                            {
                                // Only EXTERNAL numbers and numbers whose Type equals the enum's
                                // default value are kept. All other numbers are left out of the
                                // contact.
                                if (num.Type == ParticipantNumberType.EXTERNAL || num.Type == default)
                                {
                                    ContactNumber contactNumber = new ContactNumber();
                                    // replace number string possibility
                                    string finalNumber = num.Number;
                                    // The two literal numbers are swapped. If the first appears
                                    // anywhere in the number, it is replaced by the second;
                                    // otherwise, if the second appears, it is replaced by the
                                    // first. Because of the else, a number changes at most once,
                                    // so the swap cannot undo itself.
                                    if (finalNumber.IndexOf("+49301234560") != -1)
                                    {
                                        finalNumber = finalNumber.Replace("+49301234560", "+4930987650");
                                    } else if (finalNumber.IndexOf("+4930987650") != -1)
                                    {
                                        finalNumber = finalNumber.Replace("+4930987650", "+49301234560");
                                    }
                                    contactNumber.Number = finalNumber;
                                    // Maps the REST number type to the contact number type. A type
                                    // not listed leaves ContactNumber's Type at its default.
                                    switch (num.Type)
                                    {
                                        case ParticipantNumberType.INTERNAL:
                                            contactNumber.Type = ContactNumberTypes.NumberType.Intern;
                                            break;
                                        case ParticipantNumberType.EXTERNAL:
                                            contactNumber.Type = ContactNumberTypes.NumberType.Business;
                                            break;
                                        case ParticipantNumberType.DISPLAY:
                                            contactNumber.Type = ContactNumberTypes.NumberType.Other;
                                            break;
                                    }
                                    p.Numbers.Add(contactNumber);
                                }
                            }
                            participants.Add(p);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    // A refresh-needed code means the Service obtained new tokens. When they
                    // arrive in ExtendedData as an (access, refresh) tuple, they are saved to the
                    // login profile before the retry.
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // isRetrying limits the retry to one attempt. The nested call passes true,
                        // and if it hits the same code again it logs and gives up instead of
                        // recursing. The nested call repeats the whole method, including the login
                        // wait and the cancellation check, and its result (null if it was
                        // cancelled) replaces the empty list.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            participants = await FindParticipantsAsync(number, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        // An invalid grant ends the call. The failure goes to HandleInvalidGrant,
                        // and the empty list is returned.
                        HandleInvalidGrant();
                    }
                    else
                    {
                        // Any other service error is logged and swallowed, so the caller receives
                        // the same empty list as for a search with no hits.
                        log.Error("Fehler beim Aufruf von FindParticipants");
                    }
                }

                // Null when cancelled; otherwise the mapped contacts, which stay empty on failure.
                return participants;
            });
        }

        /// <summary>
        /// Fetches the account's SIP, IM and WebSocket credentials and copies them into an
        /// AuthInfo. It does not wait on the login handle, so it can be called while login is still
        /// running. Returns null when cancelled, when the server returns nothing, or when the call
        /// fails.
        /// </summary>
        public async Task<AuthInfo> GetAuthInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                AuthInfo authInfo = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetAuthInfoAsync");

                try
                {
                    AuthenticationInfoResponse response = await _service.GetAuthInfoAsync(cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (response != null)
                    {
                        authInfo = new AuthInfo();
                        authInfo.DisplayName = response.DisplayName;
                        authInfo.ImServer = response.ImServer;
                        authInfo.ImUserName = response.ImUserName;
                        authInfo.ImPassword = response.ImPassword;
                        authInfo.SipPassword = response.SipPassword;
                        authInfo.SipServer = response.SipServer;
                        authInfo.SipUsername = response.SipUserName;
                        authInfo.WsUrl = response.WsUrl;
                        // Context holds the numeric customer id as text; for example, 1234 becomes
                        // "1234".
                        authInfo.Context = Convert.ToString(response.CustomerId);
                        // Verwendung eines nicht aktiven Servers führt zu weiterhin voller Funktion (Upload/Download, ...)
                        authInfo.AttachmentServer = "http://chatfileserver.example/chat/attachment/file/";
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            // Besides saving the tokens, this call announces them through
                            // RaiseLoginTokenUpdate, so listeners get the new pair. Many calls
                            // further down only save them.
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        // One retry with isRetrying set to true. Its result, possibly null,
                        // replaces authInfo.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            authInfo = await GetAuthInfoAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        // No retry after an invalid grant. authInfo stays null and the
                        // login-failed event carries the reason.
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetAuthInfoAsync");
                    }
                }

                return authInfo;
            });
        }

        /// <summary>
        /// Reads the logged-in user's account data: customer, section, participant and user-account
        /// ids, user name, names and email. When no version is known (before login, or after a
        /// failed version request), it returns null without sending a request. When the version is
        /// too low, the returned task faults with NotSupportedException, because the throw happens
        /// inside an async method. It does not wait on the login handle.
        /// </summary>
        public async Task<UserInfo> GetUserInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v220+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            // Example: an ApiVersion of 219 throws, and 220 proceeds to the request.
            if (_applicationBase.RESTVersion.ApiVersion < 220)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 220));
            }

            return await Task.Run(async () =>
            {
                UserInfo userInfo = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetUserInfoAsync");

                try
                {
                    UserInfoRepresentation response = await _service.GetUserInfoAsync(cancellationToken)
                                                                    .ConfigureAwait(false);

                    if (response != null)
                    {
                        // The representation is copied field by field, with no conversion.
                        userInfo = new UserInfo()
                        {
                            CustomerId = response.CustomerId,
                            SectionId = response.SectionId,
                            ParticipantId = response.ParticipantId,
                            UserAccountId = response.UserAccountId,
                            Username = response.Username,
                            FirstName = response.FirstName,
                            LastName = response.LastName,
                            Email = response.Email
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            // Refreshed tokens are saved and announced, as in GetAuthInfoAsync.
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        // Single retry. The nested call checks RESTVersion again before sending;
                        // its result replaces userInfo.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            userInfo = await GetUserInfoAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetUserInfoAsync");
                    }
                }

                return userInfo;
            });
        }

        /// <summary>
        /// Fetches the caller's own participant record: customer, section, main SIP id, user
        /// account, display name and IM user name. There is no login wait and no version gate.
        /// Returns null when cancelled, when the server returns nothing, or on failure.
        /// </summary>
        public async Task<ParticipantInfo> GetParticipantInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ParticipantInfo participantInfo = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetParticipantInfoAsync");

                try
                {
                    ParticipantInfoResponse response = await _service.GetParticipantInfoAsync(cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (response != null)
                    {
                        // Fields are copied without conversion; the response's UseraccountId
                        // becomes UserAccountId.
                        participantInfo = new QUAROZO.Domain.Models.Others.ParticipantInfo()
                        {
                            CustomerId = response.CustomerId,
                            SectionId = response.SectionId,
                            MainSipId = response.MainSipId,
                            UserAccountId = response.UseraccountId,
                            DisplayName = response.DisplayName,
                            ImUsername = response.ImUsername,
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            // Here too the refreshed pair is both stored in the profile and raised
                            // as a token-update event.
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            participantInfo = await GetParticipantInfoAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetParticipantInfoAsync");
                    }
                }

                return participantInfo;
            });
        }

        /// <summary>
        /// Fetches call history filtered by a bitmask of call types and turns it into
        /// CallHistoryItem objects. type is a sum of flags decoded by TranslateCallType(int): 1
        /// outgoing, 2 missed, 4 received, 8 private, 16 enum, 32 forbidden outgoing. For example,
        /// 6 asks for missed and received calls. hoursBack and numberItems are passed to the
        /// Service unchanged. Returns null when cancelled and an empty list on failure.
        /// </summary>
        public async Task<ICollection<CallHistoryItem>> GetCallHistoryAsync(int type, int hoursBack, int numberItems, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<CallHistoryItem> callHistoryItems = new List<CallHistoryItem>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();
                
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetCallHistoryAsync");

                try
                {
                    // The int overload of TranslateCallType builds the filter list sent to the
                    // server. The overload taking a status maps the answers back.
                    ICollection<CallHistoryResponse> currentCallHistory = await _service.GetCallHistoryAsync(TranslateCallType(type), hoursBack, numberItems, cancellationToken)
                                                                                .ConfigureAwait(false);

                    if (currentCallHistory != null)
                    {
                        foreach (CallHistoryResponse callHistoryResponse in currentCallHistory)
                        {
                            // Maps the entry's status back to one of the flag values 1, 2 or 4.
                            // Any other status gives 0, and the entry is skipped, so it never
                            // appears in the returned list.
                            int returnCallType = TranslateCallType(callHistoryResponse.Status);
                            if (returnCallType == 0/*Unknown*/)
                            {
                                continue;
                            }

                            // Type holds the flag from TranslateCallType. Forbidden outgoing calls
                            // get 1, like ordinary outgoing calls, and differ only in the Status
                            // set below. SentTime parses the server date with AssumeUniversal: a
                            // string without zone information is taken as UTC and converted to
                            // local time. An unparsable date throws FormatException, which the
                            // WebserviceException handler does not catch.
                            CallHistoryItem callHistoryItem = new CallHistoryItem()
                            {
                                Id = callHistoryResponse.CallerHistoryID,
                                Dauer = callHistoryResponse.Duration,
                                Enumcall = callHistoryResponse.EnumCall,
                                Privatecall = callHistoryResponse.PrivateCall,
                                JabberID = callHistoryResponse.JabberID,
                                JabberName = callHistoryResponse.JabberName,
                                Name = callHistoryResponse.Name,
                                Number = callHistoryResponse.Number,
                                Read = callHistoryResponse.Read,
                                Type = returnCallType,
                                SentTime = DateTime.Parse(callHistoryResponse.Date, null, DateTimeStyles.AssumeUniversal),
                            };

                            // Statuses other than these four leave Status at its default value.
                            switch (callHistoryResponse.Status)
                            {
                                case CallHistoryStatusModel.Incoming_Missed:
                                    callHistoryItem.Status = CallStatusType.Missed;
                                    break;

                                case CallHistoryStatusModel.Incoming_Received:
                                    callHistoryItem.Status = CallStatusType.Incoming;
                                    break;

                                case CallHistoryStatusModel.Outgoing:
                                    callHistoryItem.Status = CallStatusType.Outgoing;
                                    break;

                                case CallHistoryStatusModel.Outgoing_Forbidden:
                                    callHistoryItem.Status = CallStatusType.OutgoingForbidden;
                                    break;
                            }

                            // Both incoming statuses mark the call as In. Every other status,
                            // including forbidden outgoing, is Out.
                            if (callHistoryResponse.Status == CallHistoryStatusModel.Incoming_Missed || callHistoryResponse.Status == CallHistoryStatusModel.Incoming_Received)
                            {
                                callHistoryItem.Direction = QUAROZO.Domain.Models.Others.DirectionType.In;
                            }
                            else
                            {
                                callHistoryItem.Direction = QUAROZO.Domain.Models.Others.DirectionType.Out;
                            }

                            callHistoryItems.Add(callHistoryItem);

                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            // The tokens are only stored in the profile here; no token-update
                            // event is raised from this call.
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // Only the first refresh leads to a retry. The nested call's list, null if
                        // that call saw cancellation, replaces the current one.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            callHistoryItems = await GetCallHistoryAsync(type, hoursBack, numberItems, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetCallHistoryAsync");
                    }
                }

                return callHistoryItems;
            });
        }

        /// <summary>
        /// Sends a paged, filtered call-history query for one customer. Optional paging, section,
        /// SIP and duration filters are passed through as given. searchAttributes and typeFilters
        /// are converted element by element with plain enum casts, so each domain enum member must
        /// keep the same numeric value as the matching REST member. Returns null when cancelled,
        /// and handles WebserviceException through the same refresh, invalid-grant and log paths as
        /// the other calls.
        /// </summary>
        public async Task<ICollection<CallHistoryItem>> ListCallHistoriesAsync(
                                                                            int customerId, int? page, int? size, 
                                                                            IEnumerable<string> sort, string searchText, IEnumerable<CallHistorySearchTextAttributeType> searchAttributes, 
                                                                            IEnumerable<CallHistoryTypeType> typeFilters, string callTimeFrom, string callTimeTill, 
                                                                            int? sectionId, int? sipId, bool? callDurationGreaterThanZero,
                                                                            CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<CallHistoryItem> callHistoryItems = new List<CallHistoryItem>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("ListCallHistoriesAsync");

                try
                {
                    // searchAttributes and typeFilters must not be null, because Select runs on
                    // them directly, and the resulting ArgumentNullException is not a
                    // WebserviceException.
                    PageResponseCallerHistoryListEntryRepresentation currentCallHistory = await _service.ListCallHistoriesAsync(
                                                                                                        customerId, page, size, 
                                                                                                        sort, searchText, searchAttributes.Select(item => (CallerHistorySearchFilterAttributeRepresentation)item).ToList(), 
                                                                                                        typeFilters.Select(item => (CallHistoryTypeRepresentation)item).ToList(), callTimeFrom, callTimeTill, 
                                                                                                        sectionId, sipId, callDurationGreaterThanZero,
                                                                                                        cancellationToken)
                                                                                    .ConfigureAwait(false);

                    if (currentCallHistory != null)
                    {
                        foreach (CallerHistoryListEntryRepresentation callHistoryResponse in currentCallHistory.Content.AsEnumerable())
                        {
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry forwards every original argument unchanged, including the
                        // unconverted filter sequences, which are converted again inside the
                        // nested call.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            callHistoryItems = await ListCallHistoriesAsync(customerId, page, size, sort, searchText, searchAttributes, typeFilters, callTimeFrom, callTimeTill, sectionId, sipId, callDurationGreaterThanZero, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von ListCallHistoriesAsync");
                    }
                }

                return callHistoryItems;
            });
        }

        /// <summary>
        /// Sets the invisible and read flags of one call-history entry on the server. Nothing is
        /// returned, so the caller cannot tell whether the update happened. Cancellation ends the
        /// call silently, an invalid grant raises the login-failed event, and other service errors
        /// are only logged.
        /// </summary>
        public async Task SetCallhistoryFlagsAsync(long callHistoryId, bool invisible, bool read, CancellationToken cancellationToken, bool isRetrying = false)
        {
            await Task.Run(async () =>
            {
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();
                
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                log.Debug("SetCallhistoryFlagsAsync");

                try
                {
                    // The Service call is awaited for its side effect only; there is no answer to
                    // map.
                    await _service.SetCallhistoryFlagsAsync(callHistoryId, invisible, read, cancellationToken).ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // One retry with the same id and flags after a refresh. A second
                        // refresh-needed answer is logged and dropped.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            await SetCallhistoryFlagsAsync(callHistoryId, invisible, read, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SetCallhistoryFlagsAsync");
                    }
                }
            });
        }

        /// <summary>
        /// Lists voicemail messages, optionally narrowed to one queue by queueId, and maps them to
        /// VoicemessageItem. queueId is forwarded to the Service as is, including when it is null.
        /// Returns null when cancelled and an empty list on failure.
        /// </summary>
        public async Task<ICollection<VoicemessageItem>> GetVoicemessagesAsync(int? queueId, int hoursBack, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<VoicemessageItem> voicemessages = new List<VoicemessageItem>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetVoicemessagesAsync");

                try
                {
                    // The call passes only queueId and the cancellation token to the Service.
                    ICollection<VoiceMessageResponse> currentVoicemessages = await _service.GetVoicemessagesAsync(queueId, cancellationToken).ConfigureAwait(false);

                    if (currentVoicemessages != null)
                    {
                        foreach (VoiceMessageResponse voiceMessageResp in currentVoicemessages)
                        {
                            // Id and MessageNumber are narrowed with an int cast, and a missing
                            // QueueId becomes 0. OriginTime is parsed the same way as call-history
                            // dates: without zone information it counts as UTC and is returned as
                            // local time. A FormatException from parsing is not caught here.
                            VoicemessageItem newVoiceMessage = new VoicemessageItem()
                            {
                                Id = (int)voiceMessageResp.Id,
                                Duration = voiceMessageResp.Duration,
                                QueueID = voiceMessageResp.QueueId ?? 0,
                                QueueName = voiceMessageResp.QueueName,
                                CallerID = voiceMessageResp.CallerId,
                                CallerName = voiceMessageResp.CallerName,
                                CallerNumber = voiceMessageResp.CallerNumber,
                                MsgNum = (int)voiceMessageResp.MessageNumber,
                                EstimatedEmail = voiceMessageResp.EstimatedEmail,
                                EstimatedFullNumber = voiceMessageResp.EstimatedFullNumber,
                                NewMessage = voiceMessageResp.NewMessage,
                                SentTime = DateTime.Parse(voiceMessageResp.OriginTime, null, DateTimeStyles.AssumeUniversal)                  
                            };

                            newVoiceMessage.FallbackFillNameAndNumber();
                            voicemessages.Add(newVoiceMessage);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // Single retry with the same queue and hours arguments. Its list, null if
                        // that call was cancelled, replaces the current one.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            voicemessages = await GetVoicemessagesAsync(queueId, hoursBack, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetVoicemessagesAsync");
                    }
                }

                return voicemessages;
            });
        }

        /// <summary>
        /// Downloads the raw bytes of one voicemail and returns them unchanged. Returns null when
        /// cancelled and also on any handled failure, so callers must treat null as "no data".
        /// </summary>
        public async Task<byte[]> GetVoicemessageDataAsync(long voicemessageId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                byte[] payload = null;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();
                
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetVoicemessageDataAsync");

                try
                {
                    // payload is replaced only if the Service call returns. A thrown exception
                    // leaves it null for the failure paths below.
                    payload = await _service.GetVoicemessageDataAsync(voicemessageId, cancellationToken).ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry's bytes, or null, become the result.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            payload = await GetVoicemessageDataAsync(voicemessageId, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetVoicemessagesAsync");
                    }
                }

                return payload;
            });
        }

        /// <summary>
        /// Marks one voicemail as read or unread. Like the other setters, it returns nothing.
        /// Failures are logged or reported through HandleInvalidGrant, and a refresh-needed answer
        /// leads to one retry with the same id and flag.
        /// </summary>
        public async Task SetVoicemessageReadAsync(long voicemessageId, bool read, CancellationToken cancellationToken, bool isRetrying = false)
        {
            await Task.Run(async () =>
            {
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                log.Debug("SetVoicemessageReadAsync");

                try
                {
                    // Awaited only for its side effect; a completed call counts as success, with
                    // nothing to report back.
                    await _service.SetVoicemessageReadAsync(voicemessageId, read, cancellationToken).ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            await SetVoicemessageReadAsync(voicemessageId, read, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SetVoicemessageReadAsync");
                    }
                }
            });
        }

        /// <summary>
        /// Deletes a voicemail. Failures are logged and return false, so the caller keeps a voicemail
        /// that is still on the server.
        /// </summary>
        public async Task<bool> DeleteVoicemessageAsync(long voicemessageId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    // Cancellation reports false, the same value as a failed delete.
                    return false;
                }

                log.Debug("DeleteVoicemessageAsync");

                try
                {
                    await _service.DeleteVoicemessageAsync(voicemessageId, cancellationToken).ConfigureAwait(false);
                    // true is returned only when the Service call completes without throwing.
                    // Every handled failure falls through to the false at the end.
                    return true;
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry's own true or false is returned directly, so a successful
                        // second attempt reports success.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            return await DeleteVoicemessageAsync(voicemessageId, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von DeleteVoicemessageAsync");
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Reads the speed-dial buttons provisioned for the user and maps them to Kurzwahl items.
        /// Unlike most getters here, cancellation returns the empty list instead of null, and the
        /// retry path returns the same, so this method never yields null.
        /// </summary>
        public async Task<ICollection<Kurzwahl>> GetProvisionedQuickdiallingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<Kurzwahl> quickDiallings = new List<Kurzwahl>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return quickDiallings;
                }

                log.Debug("GetProvisionedQuickdiallingsAsync");

                try
                {
                    // The Service is called once for the whole set, not once per button.
                    ICollection<QuickDiallingResponse> provisionedQuickdiallings =
                        await _service.GetProvisionedQuickDiallingsAsync(cancellationToken).ConfigureAwait(false);

                    if (provisionedQuickdiallings != null)
                    {
                        foreach (QuickDiallingResponse responseItem in provisionedQuickdiallings)
                        {
                            // Phone number and IM address are trimmed, and a missing value becomes
                            // an empty string, so items never hold null there; for example, " 123
                            // " becomes "123". ButtonId is narrowed to int for Id.
                            Kurzwahl quickDiallingItem = new Kurzwahl()
                            {
                                Bezeichnung = responseItem.Caption,
                                Id = (int)responseItem.ButtonId,
                                Intern = responseItem.Internal,
                                Number = responseItem.PhoneNumber?.Trim() ?? string.Empty,
                                EstimatedEmail = responseItem.EstimatedEmail,
                                EstimatedFullNumber = responseItem.EstimatedFullNumber,
                                Dialnow = responseItem.DiallingNow,
                                Jid = responseItem.ImAddress?.Trim() ?? string.Empty
                            };
                            quickDiallings.Add(quickDiallingItem);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // After a refresh, the retried list replaces the empty one. On a second
                        // failure the empty list is returned.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            quickDiallings = await GetProvisionedQuickdiallingsAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetProvisionedQuickdiallingsAsync");
                    }
                }

                return quickDiallings;
            });
        }

        /// <summary>
        /// Converts the local speed dials into request objects and saves them all in one call.
        /// Number and IM address are trimmed, but null stays null here, while the getter turns null
        /// into an empty string. speeddials must not be null, because it is enumerated directly
        /// inside the try, and the NullReferenceException would not be caught.
        /// </summary>
        public async Task SetProvisionedQuickdiallingsAsync(ICollection<Kurzwahl> speeddials, CancellationToken cancellationToken, bool isRetrying = false)
        {
            await Task.Run(async () =>
            {
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                log.Debug("SetProvisionedQuickdiallingsAsync");

                try
                {
                    ICollection<ProvisionedQuickDiallingRequest> provisionedSpeedDials = new List<ProvisionedQuickDiallingRequest>();

                    // Every speed dial is converted in order; there is no filtering or
                    // deduplication, so duplicate button ids are sent as they are.
                    foreach (Kurzwahl speedDial in speeddials)
                    {
                        ProvisionedQuickDiallingRequest newDial = new ProvisionedQuickDiallingRequest()
                        {
                            Caption = speedDial.Bezeichnung,
                            ButtonId = speedDial.Id,
                            DiallingNow = speedDial.Dialnow,
                            ImAddress = speedDial.Jid?.Trim(),
                            Internal = speedDial.Intern,
                            PhoneNumber = speedDial.Number?.Trim()
                        };
                        provisionedSpeedDials.Add(newDial);
                    }

                    // One save call carries the complete list, so the server receives the whole
                    // set at once.
                    await _service.SaveProvisionedQuickDiallingsAsync(provisionedSpeedDials, cancellationToken).ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            await SetProvisionedQuickdiallingsAsync(speeddials, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SetProvisionedQuickdiallingsAsync");
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the user's provisioned settings and turns each one into a Setting with a typed
        /// value. The conversion is written out inline but matches ParseProvisionSetting, so a
        /// change to one needs the same change in the other. Returns null when cancelled and an
        /// empty list on failure.
        /// </summary>
        public async Task<ICollection<QUAROZO.Domain.Models.Settings.Setting>> GetProvisionedSettingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<QUAROZO.Domain.Models.Settings.Setting> settings = new List<QUAROZO.Domain.Models.Settings.Setting>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();
                
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetProvisionedSettingsAsync");

                try
                {
                    ICollection<ProvisionSettingResponse> provisionSettings = await _service.GetProvisionedSettingsAsync(cancellationToken)
                                                                                            .ConfigureAwait(false);

                    if (provisionSettings != null)
                    {
                        foreach (ProvisionSettingResponse provisionSettingItem in provisionSettings)
                        {
                            // The key name is both passed to the constructor and set again as
                            // KeyName. Readonly is taken from the response's Required flag.
                            QUAROZO.Domain.Models.Settings.Setting settingItem = new QUAROZO.Domain.Models.Settings.Setting(provisionSettingItem.KeyName)
                            {
                                ClientOnly = provisionSettingItem.ClientOnly,
                                KeyId = provisionSettingItem.KeyId,
                                KeyName = provisionSettingItem.KeyName,
                                Readonly = provisionSettingItem.Required,
                            };

                            // Sip maps to User, and any level not listed also falls back to User.
                            switch (provisionSettingItem.ProvisionLevel)
                            {
                                case ModelProvisionLevel.Global:
                                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Global;
                                    break;
                                case ModelProvisionLevel.Customer:
                                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Customer;
                                    break;
                                case ModelProvisionLevel.Section:
                                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Section;
                                    break;
                                case ModelProvisionLevel.Sip:
                                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.User;
                                    break;
                                default:
                                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.User;
                                    break;
                            }

                            // Values are typed by their content. Numeric text becomes an Int32,
                            // "true" or "false" in any letter case becomes a bool, and everything
                            // else stays a string; for example, "42" gives 42, "TRUE" gives true
                            // and "on" stays "on". If IsNumeric accepts text outside the Int32
                            // range, Convert.ToInt32 throws OverflowException, which the
                            // WebserviceException handler does not catch.
                            if (VariousUtils.IsNumeric(provisionSettingItem.Value))
                            {
                                settingItem.Value = Convert.ToInt32(provisionSettingItem.Value);
                            }
                            else if (provisionSettingItem.Value.ToLower() == "true" || provisionSettingItem.Value.ToLower() == "false")
                            {
                                settingItem.Value = Convert.ToBoolean(provisionSettingItem.Value.ToLower());
                            }
                            else
                            {
                                settingItem.Value = provisionSettingItem.Value;
                            }

                            settings.Add(settingItem);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry returns a fresh list, or null if it was cancelled, and that
                        // replaces settings.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            settings = await GetProvisionedSettingsAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetProvisionedSettingsAsync");
                    }
                }

                return settings;
            });
        }

        /// <summary>
        /// Fetches settings and hotkeys in one request and returns them as a pair (settings,
        /// hotkeys), both converted by ParseProvisionSetting. It does not wait on the login handle.
        /// Returns null only when cancelled. On failure it returns a pair of empty lists.
        /// </summary>
        public async Task<Tuple<ICollection<QUAROZO.Domain.Models.Settings.Setting>, ICollection<QUAROZO.Domain.Models.Settings.Setting>>> GetAllProvisionedSettingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<QUAROZO.Domain.Models.Settings.Setting> settings = new List<QUAROZO.Domain.Models.Settings.Setting>();
                ICollection<QUAROZO.Domain.Models.Settings.Setting> hotkeys = new List<QUAROZO.Domain.Models.Settings.Setting>();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetAllProvisionedSettingsAsync");

                try
                {
                    ProvisionSettingContainerResponse provisionContainer = await _service.GetAllProvisionedSettingsAsync(cancellationToken)
                                                                                         .ConfigureAwait(false);

                    if (provisionContainer != null)
                    {
                        if (provisionContainer != null)
                        {
                            // Settings and Hotkeys are enumerated without null checks, so the
                            // container must carry both lists.
                            foreach (ProvisionSettingResponse provisionSettingItem in provisionContainer.Settings)
                            {
                                QUAROZO.Domain.Models.Settings.Setting settingItem = ParseProvisionSetting(provisionSettingItem);
                                settings.Add(settingItem);
                            }
                            foreach (ProvisionSettingResponse provisionHotkeyItem in provisionContainer.Hotkeys)
                            {
                                QUAROZO.Domain.Models.Settings.Setting hotkeyItem = ParseProvisionSetting(provisionHotkeyItem);
                                hotkeys.Add(hotkeyItem);
                            }
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            Tuple<ICollection<QUAROZO.Domain.Models.Settings.Setting>, ICollection<QUAROZO.Domain.Models.Settings.Setting>> retried = await GetAllProvisionedSettingsAsync(cancellationToken, true).ConfigureAwait(false);
                            // A null retry result means the nested call saw cancellation. The
                            // empty lists are then kept, so the caller still receives a pair.
                            if (retried != null)
                            {
                                settings = retried.Item1;
                                hotkeys = retried.Item2;
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetAllProvisionedSettingsAsync");
                    }
                }

                // A new pair is built on every path after the cancellation check, so callers
                // receive null only for cancellation.
                return new Tuple<ICollection<QUAROZO.Domain.Models.Settings.Setting>, ICollection<QUAROZO.Domain.Models.Settings.Setting>>(settings, hotkeys);
            }); ;
        }

        /// <summary>
        /// Saves settings and hotkeys together as one list of key, value and value-type entries.
        /// Either argument may be null and is then skipped. If both are null, an empty list is
        /// still sent.
        /// </summary>
        public async Task SetProvisionedSettingsAsync(ICollection<QUAROZO.Domain.Models.Settings.Setting> settings, ICollection<QUAROZO.Domain.Models.Others.HotKey> hotkeys, CancellationToken cancellationToken, bool isRetrying = false)
        {
            await Task.Run(async () =>
            {
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                log.Debug("SetProvisionedSettingsAsync");

                try
                {
                    ICollection<ProvisionSettingUpdateRequest> provisionedSettings = new List<ProvisionSettingUpdateRequest>();

                    if (settings != null)
                    {
                        foreach (QUAROZO.Domain.Models.Settings.Setting setting in settings)
                        {
                            ProvisionSettingUpdateRequest newSetting = new ProvisionSettingUpdateRequest();
                            newSetting.KeyName = setting.KeyName;
                            // The value's runtime type picks the wire type: a string is sent as
                            // String, an int or long as Integer in text form, and a bool as
                            // Boolean in lower case. For example, 5 is sent as "5" with Integer,
                            // and true as "true" with Boolean. A value of any other type, or null,
                            // is still added, with Value and ValueType left at their defaults.
                            if (setting.Value is string)
                            {
                                newSetting.Value = (string)setting.Value;
                                newSetting.ValueType = ProvisionSettingModelValueType.String;
                            }
                            else if (setting.Value is long || setting.Value is int)
                            {
                                newSetting.Value = Convert.ToString(setting.Value);
                                newSetting.ValueType = ProvisionSettingModelValueType.Integer;
                            }
                            else if (setting.Value is bool)
                            {
                                // Convert.ToString on a bool gives "True" or "False", so ToLower
                                // is needed to send "true" or "false".
                                newSetting.Value = Convert.ToString(setting.Value).ToLower();
                                newSetting.ValueType = ProvisionSettingModelValueType.Boolean;
                            }
                            provisionedSettings.Add(newSetting);
                        }
                    }
                    if (hotkeys != null)
                    {
                        foreach (HotKey hotkey in hotkeys)
                        {
                            ProvisionSettingUpdateRequest newHotkey = new ProvisionSettingUpdateRequest();
                            // Hotkeys are stored as settings named after their numeric id, with
                            // the shortcut text as a String value; for example, an Id of 3 gives
                            // the key hotkey_3.
                            newHotkey.KeyName = "hotkey_" + Convert.ToString((int)hotkey.Id);
                            newHotkey.Value = hotkey.Shortcut;
                            newHotkey.ValueType = ProvisionSettingModelValueType.String;
                            provisionedSettings.Add(newHotkey);
                        }
                    }

                    // Settings and hotkeys go out in a single save call. A failure affects the
                    // whole batch, and the retry resends the whole batch.
                    await _service.SaveProvisionedSettingsAsync(provisionedSettings, cancellationToken).ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            await SetProvisionedSettingsAsync(settings, hotkeys, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SetProvisionedSettingsAsync");
                    }
                }
            });
        }

        /// <summary>
        /// Reads the user's private phonebook and converts each entry, with its phone numbers, to a
        /// PhonebookEntry tagged with DataSourceType.File. Returns null when cancelled and an empty
        /// list on failure.
        /// </summary>
        public async Task<ICollection<PluginBase.PhonebookEntry>> GetPhonebookPrivateAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<PluginBase.PhonebookEntry> privatePhonebook = new List<PluginBase.PhonebookEntry>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetPhonebookPrivateAsync");

                try
                {
                    ICollection<PhoneBookPrivateResponse> currentPrivatePhonebook = await _service.GetPhonebookPrivateAsync(cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (currentPrivatePhonebook != null)
                    {
                        foreach (PhoneBookPrivateResponse privatePhonebookResp in currentPrivatePhonebook)
                        {
                            // The server id is kept as text in Id. Text fields are copied as sent,
                            // without the HTML decoding that FindPhonebookGlobalAsync applies.
                            PluginBase.PhonebookEntry privatePhonebookEntry = new PhonebookEntry()
                            {
                                Address1 = privatePhonebookResp.Address1,
                                Address2 = privatePhonebookResp.Address2,
                                City = privatePhonebookResp.City,
                                Company = privatePhonebookResp.Company,
                                DisplayAs = privatePhonebookResp.DisplayAs,
                                Email = privatePhonebookResp.Email,
                                Firstname = privatePhonebookResp.FirstName,
                                Id = Convert.ToString(privatePhonebookResp.Id),
                                ImAddress = privatePhonebookResp.ImContact,
                                Lastname = privatePhonebookResp.LastName,
                                Notes = privatePhonebookResp.Notes,
                                PostalCode = privatePhonebookResp.PostalCode,
                                Source = PluginBase.DataSourceType.File
                            };

                            List<PluginBase.PhoneNumber> phoneNumbers = new List<PluginBase.PhoneNumber>();
                            // Each number's type is mapped with TranslateNumberType. PhoneNumbers
                            // is enumerated without a null check, so the server must send a list
                            // for every entry.
                            foreach (PhoneBookPrivatePhoneNumber phoneNumber2 in privatePhonebookResp.PhoneNumbers)
                            {
                                PluginBase.PhoneNumber phoneNumber = new PluginBase.PhoneNumber()
                                {
                                    IsDefault = phoneNumber2.DefaultNumber,
                                    Number = phoneNumber2.Number,
                                    Type = TranslateNumberType(phoneNumber2.Type)
                                };

                                phoneNumbers.Add(phoneNumber);
                            }
                            // The numbers list is attached after it is filled, so each entry
                            // carries its own independent list.
                            privatePhonebookEntry.Numbers = phoneNumbers;

                            privatePhonebook.Add(privatePhonebookEntry);

                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            privatePhonebook = await GetPhonebookPrivateAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetPhonebookPrivate");
                    }
                }

                return privatePhonebook;
            });
        }

        /// <summary>
        /// Deletes one private phonebook entry by id and returns the Service's own true or false.
        /// Cancellation and handled failures both give false. After a refresh, the retry's answer
        /// becomes the result.
        /// </summary>
        public async Task<bool> DeletePhonebookPrivateAsync(int phoneBookId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                bool retVal = false;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                log.Debug("DeletePhonebookPrivateAsync");

                try
                {
                    // retVal takes the server's answer only when the call returns; a thrown
                    // exception leaves it false.
                    retVal = await _service.DeletePhonebookPrivateAsync(phoneBookId, cancellationToken)
                                                                             .ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            retVal = await DeletePhonebookPrivateAsync(phoneBookId, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von DeletePhonebookPrivate");
                    }
                }

                return retVal;
            });
        }

        /// <summary>
        /// Creates a private phonebook entry from a contact and returns a new contact built from
        /// the server's answer, so the caller gets the server-assigned id. Returns null when
        /// cancelled, when the server answers with nothing, or on failure. Other service errors are
        /// also shown to the user as a saving error.
        /// </summary>
        public async Task<ContactNextGeneration> AddPhonebookPrivateAsync(ContactNextGeneration contact, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ContactNextGeneration newContact = null;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("AddPhonebookPrivateAsync");

                try
                {
                    // Null contact fields are sent as empty strings. Address lines, display name,
                    // notes and postal code are always sent empty, whatever the contact holds.
                    PhoneBookPrivateRequest phoneBookPrivateRequest = new PhoneBookPrivateRequest()
                    {
                        Address1 = string.Empty,
                        Address2 = string.Empty,
                        City = contact.City ?? string.Empty,
                        Company = contact.Company ?? string.Empty,
                        DisplayAs = string.Empty,
                        Email = contact.Email ?? string.Empty,
                        FirstName = contact.Firstname ?? string.Empty,
                        ImContact = contact.Jid ?? string.Empty,
                        LastName = contact.Lastname ?? string.Empty,
                        Notes = string.Empty,
                        PostalCode = string.Empty
                    };

                    phoneBookPrivateRequest.PhoneNumbers = new List<PhoneBookPrivatePhoneNumber>();
                    // contact.Numbers must not be null. Each number's type is converted by the
                    // TranslateNumberType2 overload that maps contact types to REST types.
                    foreach (ContactNumber phoneNumber in contact.Numbers)
                    {
                        PhoneBookPrivatePhoneNumber phone = new PhoneBookPrivatePhoneNumber()
                        {
                            Number = phoneNumber.Number,
                            DefaultNumber = phoneNumber.IsDefault,
                            Type = TranslateNumberType2(phoneNumber.Type)
                        };
                        phoneBookPrivateRequest.PhoneNumbers.Add(phone);
                    }

                    PhoneBookPrivateResponse response = await _service.AddPhonebookPrivateAsync(phoneBookPrivateRequest, cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (response != null)
                    {
                        // OriginalId repeats the server id as text, and Source marks the entry as
                        // file-based. The numbers are rebuilt from the response, not copied from
                        // the input.
                        newContact = new ContactNextGeneration(response.Id)
                        {
                            City = response.City,
                            Company = response.Company,
                            Email = response.Email,
                            Firstname = response.FirstName,
                            Jid = response.ImContact,
                            Lastname = response.LastName,
                            OriginalId = Convert.ToString(response.Id),
                            Source = PluginBase.DataSourceType.File
                        };
                        newContact.Numbers = new ObservableCollection<ContactNumber>();
                        foreach (PhoneBookPrivatePhoneNumber phoneNumber in response.PhoneNumbers)
                        {
                            ContactNumber number = new ContactNumber()
                            {
                                Number = phoneNumber.Number,
                                IsDefault = phoneNumber.DefaultNumber,
                                Type = TranslateNumberType2(phoneNumber.Type)
                            };
                            newContact.Numbers.Add(number);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            newContact = await AddPhonebookPrivateAsync(contact, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von AddPhonebookPrivate");
                        // Besides the log entry, a general error with the localized
                        // Error_SavingFavorite text is raised so the user sees the failure. The
                        // refresh and invalid-grant paths do not show it.
                        _applicationBase.EVENTS.RaiseDisplayError("GeneralError", Localization.GetString("Error_SavingFavorite"));
                    }
                }
                return newContact;
            });
        }

        /// <summary>
        /// Replaces the private phonebook entry with the given id by the contact's data and returns
        /// the entry as the server stored it. The request is built the same way as in
        /// AddPhonebookPrivateAsync, so the same fields are sent empty. Returns null when
        /// cancelled, when there is no answer, or on failure.
        /// </summary>
        public async Task<ContactNextGeneration> UpdatePhonebookPrivateAsync(int id, ContactNextGeneration contact, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ContactNextGeneration newContact = null;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("UpdatePhonebookPrivateAsync");

                try
                {
                    PhoneBookPrivateRequest phoneBookPrivateRequest = new PhoneBookPrivateRequest()
                    {
                        Address1 = string.Empty,
                        Address2 = string.Empty,
                        City = contact.City ?? string.Empty,
                        Company = contact.Company ?? string.Empty,
                        DisplayAs = string.Empty,
                        Email = contact.Email ?? string.Empty,
                        FirstName = contact.Firstname ?? string.Empty,
                        ImContact = contact.Jid ?? string.Empty,
                        LastName = contact.Lastname ?? string.Empty,
                        Notes = string.Empty,
                        PostalCode = string.Empty
                    };

                    phoneBookPrivateRequest.PhoneNumbers = new List<PhoneBookPrivatePhoneNumber>();
                    // As in the add path, contact.Numbers must be non-null, and every number is
                    // sent in order.
                    foreach (ContactNumber phoneNumber in contact.Numbers)
                    {
                        PhoneBookPrivatePhoneNumber phone = new PhoneBookPrivatePhoneNumber()
                        {
                            Number = phoneNumber.Number,
                            DefaultNumber = phoneNumber.IsDefault,
                            Type = TranslateNumberType2(phoneNumber.Type)
                        };
                        phoneBookPrivateRequest.PhoneNumbers.Add(phone);
                    }

                    // id selects the entry to replace. The returned contact's id comes from the
                    // server answer.
                    PhoneBookPrivateResponse response = await _service.UpdatePhonebookPrivateAsync(id, phoneBookPrivateRequest, cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (response != null)
                    {
                        newContact = new ContactNextGeneration(response.Id)
                        {
                            City = response.City,
                            Company = response.Company,
                            Email = response.Email,
                            Firstname = response.FirstName,
                            Jid = response.ImContact,
                            Lastname = response.LastName,
                            OriginalId = Convert.ToString(response.Id)
                        };
                        newContact.Numbers = new ObservableCollection<ContactNumber>();
                        foreach (PhoneBookPrivatePhoneNumber phoneNumber in response.PhoneNumbers)
                        {
                            ContactNumber number = new ContactNumber()
                            {
                                Number = phoneNumber.Number,
                                IsDefault = phoneNumber.DefaultNumber,
                                Type = TranslateNumberType2(phoneNumber.Type)
                            };
                            newContact.Numbers.Add(number);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            newContact = await UpdatePhonebookPrivateAsync(id, contact, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von UpdatePhonebookPrivateAsync");
                        // The same user-visible saving error as in the add path, raised only for
                        // general service errors.
                        _applicationBase.EVENTS.RaiseDisplayError("GeneralError", Localization.GetString("Error_SavingFavorite"));
                    }
                }
                return newContact;
            });
        }

        /// <summary>
        /// Searches the server-side phonebook by city, company, names, phone number or a simple
        /// search expression, and returns the hits tagged with DataSourceType.Server. Returns null
        /// when cancelled, and an empty list on failure or when nothing matches.
        /// </summary>
        public async Task<ICollection<PluginBase.PhonebookEntry>> FindPhonebookGlobalAsync(string city, string company, string firstName, string lastName, string phoneNumber, string simpleSearchExpression, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ICollection<PluginBase.PhonebookEntry> globalPhonebook = new List<PluginBase.PhonebookEntry>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("FindPhonebookGlobalAsync");

                try
                {
                    ICollection<PhoneBookGlobalResponse> currentGlobalPhonebook = await _service.FindPhoneBookGlobalAsync(city, company, firstName, lastName, phoneNumber, simpleSearchExpression, cancellationToken)
                                                                             .ConfigureAwait(false);

                    if (currentGlobalPhonebook != null)
                    {
                        foreach (PhoneBookGlobalResponse globalPhonebookResp in currentGlobalPhonebook)
                        {
                            // Most text fields are passed through WebUtility.HtmlDecode, so entity
                            // text such as &amp; becomes &. Email, IM contact and postal code are
                            // copied unchanged.
                            PluginBase.PhonebookEntry globalPhonebookEntry = new PhonebookEntry()
                            {
                                Address1 = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.Address1),
                                Address2 = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.Address2),
                                City = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.City),
                                Company = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.Company),
                                DisplayAs = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.DisplayAs),
                                Email = globalPhonebookResp.Email,
                                Firstname = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.FirstName),
                                Id = Convert.ToString(globalPhonebookResp.Id),
                                ImAddress = globalPhonebookResp.ImContact,
                                Lastname = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.LastName),
                                Notes = System.Net.WebUtility.HtmlDecode(globalPhonebookResp.Notes),
                                PostalCode = globalPhonebookResp.PostalCode,
                                Source = PluginBase.DataSourceType.Server
                            };

                            List<PluginBase.PhoneNumber> phoneNumbers = new List<PluginBase.PhoneNumber>();
                            // Numbers use the same TranslateNumberType mapping as the private
                            // phonebook.
                            foreach (PhoneBookGlobalPhoneNumber phoneNumber2 in globalPhonebookResp.PhoneNumbers)
                            {
                                PluginBase.PhoneNumber phoneNumber = new PluginBase.PhoneNumber()
                                {
                                    IsDefault = phoneNumber2.DefaultNumber,
                                    Number = phoneNumber2.Number,
                                    Type = TranslateNumberType(phoneNumber2.Type)
                                };

                                phoneNumbers.Add(phoneNumber);
                            }
                            globalPhonebookEntry.Numbers = phoneNumbers;

                            globalPhonebook.Add(globalPhonebookEntry);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            globalPhonebook = await FindPhonebookGlobalAsync(city, company, firstName, lastName, phoneNumber, simpleSearchExpression, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von FindPhonebookGlobal");
                    }
                }

                return globalPhonebook;
            });
        }

        /// <summary>
        /// Reads the call-forwarding settings and turns them into one RedirectionProfile through
        /// TranslateRedirectSettings. Returns null when cancelled, on failure, or when the answer
        /// does not contain exactly one internal and one external setting.
        /// </summary>
        public async Task<RedirectionProfile> GetRedirectSettingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                RedirectionProfile redirectionProfile = null;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.DebugEx(1, "GetRedirectSettingsAsync");

                try
                {
                    ICollection<DialplanRedirectSettingResponse> currentRedirectSettings = await _service.GetRedirectSettingsAsync(cancellationToken)
                                                                             .ConfigureAwait(false);

                    // Runs even when the Service returns null; TranslateRedirectSettings then
                    // gives null.
                    redirectionProfile = TranslateRedirectSettings(currentRedirectSettings);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            redirectionProfile = await GetRedirectSettingsAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetRedirectSettingsAsync");
                    }
                }

                return redirectionProfile;
            });
        }

        /// <summary>
        /// Awaitable entry point. A null profile is ignored; otherwise the call logs which profile
        /// is being activated and runs the save directly, so the caller can await its completion.
        /// </summary>
        public async Task SaveAndActivateRedirectSettingsAsync(RedirectionProfile redirectionProfile, CancellationToken cancellationToken)
        {
            if (redirectionProfile == null)
            {
                return;
            }
            log.Info("Activate redirection profile: " +  redirectionProfile.Name);
            // Starts with isRetrying false, so the internal method may retry once after a refresh.
            await SaveAndActivateRedirectSettingsInternAsync(redirectionProfile, cancellationToken, false);
        }

        /// <summary>
        /// Fire-and-forget variant. After the same null check and log line, it wraps the save in a
        /// delegate, enqueues it and returns at once. The delegate runs later, when the queue calls
        /// HandleQueuedObjectAsync, so anything it throws surfaces there and not to this caller.
        /// </summary>
        public void SaveAndActivateRedirectSettingsQueued(RedirectionProfile redirectionProfile, CancellationToken cancellationToken)
        {
            if (redirectionProfile == null)
            {
                return;
            }
            log.Info("Activate redirection profile: " + redirectionProfile.Name);
            Enqueue(async () =>
            {
                await SaveAndActivateRedirectSettingsInternAsync(redirectionProfile, cancellationToken, false);
            });
        }

        /// <summary>
        /// Shared worker for both activation paths. A profile flagged MissingInput is rejected
        /// before any request is made. Otherwise the profile is converted, sent and activated, with
        /// the usual single retry after a refresh. General service errors are also shown to the
        /// user with the localized Error_SetRedirectionFailed text.
        /// </summary>
        private async Task SaveAndActivateRedirectSettingsInternAsync(RedirectionProfile redirectionProfile, CancellationToken cancellationToken, bool isRetrying = false)
        {
            if (redirectionProfile.MissingInput)
            {
                // %s is replaced by a space, the quoted profile name and a space; for a profile
                // named Office, that spot reads "Office" with a space on each side.
                _applicationBase.EVENTS.RaiseDisplayError("GeneralError", Localization.GetString("Error_SetRedirectionFailed_MissingInput").Replace("%s", " \"" + redirectionProfile.Name + "\" "));
                return;
            }

            await Task.Run(async () =>
            {
                // The MissingInput check above runs before this wait, so an incomplete profile is
                // rejected at once, even before login.
                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                log.Debug("SaveAndActivateRedirectSettingsAsync");

                try
                {
                    // The conversion always produces one internal and one external setting for a
                    // non-null profile.
                    DialplanRedirectSettingsRequest redirectSettings = TranslateRedirectSettings(redirectionProfile);

                    if (redirectSettings != null)
                    {
                        await _service.SaveAndActivateRedirectSettingsAsync(redirectSettings, cancellationToken)
                                      .ConfigureAwait(false);
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            await SaveAndActivateRedirectSettingsInternAsync(redirectionProfile, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SaveAndActivateRedirectSettingsAsync");
                        // The user sees the profile name in the error text, built the same way as
                        // in the MissingInput message.
                        _applicationBase.EVENTS.RaiseDisplayError("GeneralError", Localization.GetString("Error_SetRedirectionFailed").Replace("%s", " \"" + redirectionProfile.Name + "\" "));
                    }
                }
            });
        }

        /// <summary>
        /// Reads the server's API version, build information and server version. LoginAsync calls
        /// it after Init and before ConnectAsync. It neither waits on the login handle nor checks
        /// RESTVersion, so it can run at that point. Returns null when cancelled, when there is no
        /// answer, or on failure, which leaves RESTVersion null.
        /// </summary>
        private async Task<RESTVersionInfo> GetVersionInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                RESTVersionInfo versionInfo = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetVersionInfoAsync");

                try
                {
                    VersionResponse response = await _service.GetVersionInfoAsync(cancellationToken)
                                                             .ConfigureAwait(false);

                    if (response != null)
                    {
                        versionInfo = new QUAROZO.Domain.Models.Rest.RESTVersionInfo()
                        {
                            ApiVersion = response.ApiVersion,
                            BuildInfos = response.BuildInfos,
                            ServerVersion = response.ServerVersion
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry runs the request again with the tokens just saved. Its result,
                        // possibly null, becomes the stored version.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            versionInfo = await GetVersionInfoAsync(cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetVersionInfoAsync");
                    }
                }

                return versionInfo;
            });
        }

        /// <summary>
        /// Asks the server whether a newer client build exists for the given OS name, OS version,
        /// OS build, client version and pre-release preference, and returns an AutoUpdateInfo. A
        /// null RESTVersion returns null with no request, and a version that is too low faults the
        /// task with NotSupportedException. There is no login wait. Returns null when cancelled,
        /// when there is no answer, or on failure.
        /// </summary>
        public async Task<AutoUpdateInfo> GetClientUpdateInfoAsync(string clientOs, string clientOsVersion, string clientOsBuild, string clientVersion, bool preReleaseAccepted, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v7+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            // Example: an ApiVersion of 6 throws, and 7 proceeds to the request.
            if (_applicationBase.RESTVersion.ApiVersion < 7)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 7));
            }

            return await Task.Run(async () =>
            {
                AutoUpdateInfo updateInfo = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetClientUpdateInfoAsync");

                try
                {
                    ClientUpdateInfoResponse response = await _service.GetClientUpdateInfoAsync(clientOs, clientOsVersion, clientOsBuild, clientVersion, preReleaseAccepted, cancellationToken)
                                                                      .ConfigureAwait(false);

                    if (response != null)
                    {
                        // Positional constructor: the arguments (version, download path,
                        // pre-release flag, release-notes format, release notes, release-notes
                        // URL) must stay in AutoUpdateInfo's parameter order.
                        updateInfo = new AutoUpdateInfo(response.ClientVersion,
                                                        response.DownloadPath,
                                                        response.PreRelease,
                                                        response.ReleaseNotesFormat,
                                                        response.ReleaseNotes,
                                                        response.ReleaseNotesUrl);
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            updateInfo = await GetClientUpdateInfoAsync(clientOs, clientOsVersion, clientOsBuild, clientVersion, preReleaseAccepted, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetClientUpdateInfoAsync");
                    }
                }

                return updateInfo;
            });
        }

        /// <summary>
        /// Asks whether the user is a call-center agent, together with extra data as a dictionary.
        /// Returns null when no version is known or when cancelled, and the task faults with
        /// NotSupportedException when the version is too low. Otherwise it always returns a pair:
        /// (false, empty dictionary) on failure, or the server's two values as received.
        /// </summary>
        public async Task<Tuple<bool, IDictionary<string, object>>> GetAgentInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v5+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            // Example: an ApiVersion of 4 throws, and 5 proceeds.
            if (_applicationBase.RESTVersion.ApiVersion < 5)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 5));
            }

            return await Task.Run(async () =>
            {
                bool isAgent = false;
                IDictionary<string, object> additionalInfo = new Dictionary<string, object>();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetAgentInfoAsync");

                try
                {
                    Tuple<bool, IDictionary<string, object>> agentInfoResponse = await _service.GetAgentInfoAsync(cancellationToken)
                                                                        .ConfigureAwait(false);

                    if (agentInfoResponse != null)
                    {
                        isAgent = agentInfoResponse.Item1;
                        // The server's dictionary replaces the empty default as received, without
                        // copying.
                        additionalInfo = agentInfoResponse.Item2;
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // The retry passes through the version check again, so a
                                // NotSupportedException from it is caught and logged as a warning
                                // instead of leaving the handler. A null retry result, caused by
                                // cancellation, keeps the defaults.
                                Tuple<bool, IDictionary<string, object>> response = await GetAgentInfoAsync(cancellationToken, true).ConfigureAwait(false);
                                if (response != null)
                                {
                                    isAgent = response.Item1;
                                    additionalInfo = response.Item2;
                                }
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetAgentInfoAsync");
                    }
                }

                // A new pair is returned on every path after the cancellation check.
                return new Tuple<bool, IDictionary<string, object>>(isAgent, additionalInfo);
            });
        }

        /// <summary>
        /// Reads the live status of a call-center queue, including the user's own agent status, and
        /// maps each entry with TranslateCallCenterQueueStatus. queueId is passed through as given.
        /// Returns null when no version is known or when cancelled, faults with
        /// NotSupportedException when the version is too low, and returns an empty list on failure.
        /// </summary>
        public async Task<ICollection<CallCenterQueue>> GetQueueStatusAsync(int queueId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v5+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            if (_applicationBase.RESTVersion.ApiVersion < 5)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 5));
            }

            return await Task.Run(async () =>
            {
                ICollection<CallCenterQueue> queuestatus = new List<CallCenterQueue>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.DebugEx(1, "GetQueueStatusAsync");

                try
                {
                    ICollection<QueueLiveAndAgentStatus> queueStatusResponse = await _service.GetQueueStatusAsync(queueId, cancellationToken)
                                                                     .ConfigureAwait(false);

                    if (queueStatusResponse != null)
                    {
                        foreach (QueueLiveAndAgentStatus response in queueStatusResponse)
                        {
                            queuestatus.Add(TranslateCallCenterQueueStatus(response));
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // A NotSupportedException from the retry is logged as a warning,
                                // and the empty list is kept.
                                queuestatus = await GetQueueStatusAsync(queueId, cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetQueueStatusAsync");
                    }
                }

                return queuestatus;
            });
        }

        /// <summary>
        /// Changes the user's agent status in a queue and returns the queue status the server
        /// reports afterwards. The domain status is converted by TranslateAgentStatus, which sends
        /// Unknown and any unlisted value as OFFLINE. The null, version and failure results are the
        /// same as in GetQueueStatusAsync.
        /// </summary>
        public async Task<ICollection<CallCenterQueue>> SetQueueStatusAsync(int queueId, CallCenterAgentStatusType agentStatus, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v5+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            if (_applicationBase.RESTVersion.ApiVersion < 5)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 5));
            }

            return await Task.Run(async () =>
            {
                ICollection<CallCenterQueue> queuestatus = new List<CallCenterQueue>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("SetQueueStatusAsync");

                try
                {
                    // The status is translated before the call, so the server only ever receives
                    // one of the four REST agent states.
                    ICollection<QueueLiveAndAgentStatus> queueStatusResponse = await _service.SetQueueStatusAsync(queueId, TranslateAgentStatus(agentStatus), cancellationToken)
                                                                                             .ConfigureAwait(false);

                    if (queueStatusResponse != null)
                    {
                        foreach (QueueLiveAndAgentStatus response in queueStatusResponse)
                        {
                            queuestatus.Add(TranslateCallCenterQueueStatus(response));
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // The retry uses the same queue and status. If it throws
                                // NotSupportedException, the warning is logged and the empty list
                                // is returned.
                                queuestatus = await SetQueueStatusAsync(queueId, agentStatus, cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SetQueueStatusAsync");
                    }
                }

                return queuestatus;
            });
        }

        /// <summary>
        /// Sends a text message to a recipient through the server and returns whether the Service
        /// reported it as sent. When no version is known it returns false without sending, and when
        /// the version is too low the task faults with NotSupportedException. Cancellation and
        /// handled failures also return false.
        /// </summary>
        public async Task<bool> SendSmsAsync(string recipient, string text, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v5+
            if (_applicationBase.RESTVersion == null)
            {
                // Before a version is known nothing is sent, and the caller receives the same
                // false as for a failed send.
                return false;
            }
            if (_applicationBase.RESTVersion.ApiVersion < 5)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 5));
            }

            return await Task.Run(async () =>
            {
                bool isSent = false;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                log.Debug("SendSmsAsync");

                try
                {
                    isSent = await _service.SendSmsAsync(recipient, text, cancellationToken)
                                           .ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // The retry's answer becomes the result, and a
                                // NotSupportedException from it is logged as a warning, leaving
                                // false.
                                isSent = await SendSmsAsync(recipient, text, cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von SendSmsAsync");
                    }
                }

                return isSent;
            });
        }

        /// <summary>
        /// Asks the server to start a call from the given CTI device to a target number. The
        /// nullable result distinguishes three cases: null when cancelled before sending, false
        /// when the server answered false or the call failed, and true when the server accepted it.
        /// </summary>
        public async Task<bool?> MakeCtiCallAsync(string ctiDevice, string targetNumber, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                // Starts as false, so every handled failure returns false rather than null.
                bool? success = false;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("MakeCtiCallAsync");

                try
                {
                    bool response = await _service.MakeCtiCallAsync(ctiDevice, targetNumber, cancellationToken)
                                                  .ConfigureAwait(false);
                    success = response;
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // The retry's tri-state answer replaces success, so a cancelled
                                // retry returns null.
                                success = await MakeCtiCallAsync(ctiDevice, targetNumber, cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von MakeCtiCallAsync");
                    }
                }

                return success;
            });
        }

        /// <summary>
        /// Reads details of a current call for a number and returns only the first CallInfo in the
        /// answer, as an ExtendedCallInfo. Returns null when cancelled, when the answer holds no
        /// call info, or on failure.
        /// </summary>
        public async Task<ExtendedCallInfo> GetCallInfoAsync(string number, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                ExtendedCallInfo callInfo = null;

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetCallInfoAsync");

                try
                {
                    CallInfoResponse response = await _service.GetCallInfoAsync(number, cancellationToken)
                                                              .ConfigureAwait(false);

                    // Each of the three checks guards a separate case: no answer, no list and an
                    // empty list all leave callInfo null. First is called only once Count is above
                    // zero.
                    if (response != null && response.CallInfos != null && response.CallInfos.Count > 0)
                    {
                        // Only the first entry is used; further entries in the list are ignored.
                        CallInfo callInfoResponse = response.CallInfos.First();
                        // Direction and line status are converted by numeric enum casts, so
                        // ExtendedCallInfo's enums must keep the same numeric values as the REST
                        // enums. A missing caller part gives empty strings instead of null.
                        callInfo = new ExtendedCallInfo()
                        {
                            CallDirection = (ExtendedCallInfo.CallDirectionEnum)callInfoResponse.CallDirection.Value,
                            CallerA = new ExtendedCallInfo.CallerInfo()
                            {
                                Name = callInfoResponse.CallerA?.Name ?? string.Empty,
                                Number = callInfoResponse.CallerA?.Number ?? string.Empty,
                                Channel = callInfoResponse.CallerA?.Channel ?? string.Empty
                            },
                            CallerB = new ExtendedCallInfo.CallerInfo()
                            {
                                Name = callInfoResponse.CallerB?.Name ?? string.Empty,
                                Number = callInfoResponse.CallerB?.Number ?? string.Empty,
                                Channel = callInfoResponse.CallerB?.Channel ?? string.Empty
                            },
                            CallTimeSeconds = callInfoResponse.CallTimeSeconds,
                            Forbidden = callInfoResponse.Forbidden,
                            LineStatus = (ExtendedCallInfo.LineStatusEnum)callInfoResponse.LineStatus.Value,
                            SipUserName = callInfoResponse.SipUserName
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                callInfo = await GetCallInfoAsync(number, cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetCallInfoAsync");
                    }
                }

                return callInfo;
            });
        }

        /// <summary>
        /// Reads whether the server locks this client or suggests an update, together with a user
        /// message and extra properties. When no version is known it returns null, and when the
        /// version is too low the task faults with NotSupportedException. There is no login wait.
        /// Returns null when cancelled, when there is no answer, or on failure.
        /// </summary>
        public async Task<ClientStatus> GetClientStatusAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Call only available with API v220+
            if (_applicationBase.RESTVersion == null)
            {
                return null;
            }
            // Example: an ApiVersion of 219 throws, and 220 proceeds.
            if (_applicationBase.RESTVersion.ApiVersion < 220)
            {
                throw new NotSupportedException(Utils.BuildApiVersionTooLowLoggingMessage(_applicationBase.RESTVersion.ApiVersion, 220));
            }

            return await Task.Run(async () =>
            {
                ClientStatus result = null;

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                log.Debug("GetCallInfoAsync");

                try
                {
                    ClientStatusRepresentation response = await _service.GetClientStatusAsync(cancellationToken)
                                                              .ConfigureAwait(false);

                    if (response != null)
                    {
                        // All four values are copied unchanged, including the property collection
                        // from the answer.
                        result = new ClientStatus()
                        {
                            ClientLocked = response.ClientLocked,
                            UpdateSuggested = response.UpdateSuggested,
                            UserMessage = response.UserMessage,
                            AdditionalProperties = response.AdditionalProperties
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                result = await GetClientStatusAsync(cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von GetClientStatusAsync");
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Asks whether the user has a voice mailbox. Only a known version is required, with no
        /// minimum, so it returns false before login or after a failed version request.
        /// Cancellation and handled failures also give false. There is no login wait.
        /// </summary>
        public async Task<bool> HasVoicemailboxAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            if (_applicationBase.RESTVersion == null)
            {
                return false;
            }
            return await Task.Run(async () =>
            {
                bool hasVoicemailbox = false;

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                log.Debug("HasVoicemailboxAsync");

                try
                {
                    hasVoicemailbox = await _service.HasVoicemailboxAsync(cancellationToken)
                                     .ConfigureAwait(false);
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            try
                            {
                                // The retry's answer becomes the result, and a
                                // NotSupportedException from it is logged as a warning, leaving
                                // false.
                                hasVoicemailbox = await HasVoicemailboxAsync(cancellationToken, true).ConfigureAwait(false);
                            }
                            catch (NotSupportedException ex2)
                            {
                                log.Warn("", ex2);
                            }
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von HasVoicemailboxAsync");
                    }
                }

                return hasVoicemailbox;
            });
        }

        /// <summary>
        /// Maps one queue status record to the domain model. Counters are copied, and the seconds
        /// fields become TimeSpans; for example, 90 seconds of pause becomes 1 minute 30 seconds.
        /// The agent status goes through the nullable overload of TranslateAgentStatus.
        /// </summary>
        private CallCenterQueue TranslateCallCenterQueueStatus(QueueLiveAndAgentStatus status)
        {
            CallCenterQueue response = new CallCenterQueue()
            {
                Id = status.QueueId,
                Name = status.Bezeichnung,
                ActiveCalls = status.ActiveCalls,
                AgentsOnline = status.AgentsOnline,
                AgentsOffline = status.AgentsOffline,
                AgentsPaused = status.AgentsPaused,
                AgentsReworking = status.AgentsReworking,
                Status = TranslateAgentStatus(status.AgentStatus),
                StatusTime = TimeSpan.FromSeconds(status.StatusTimeSeconds),
                TotalCallsCount = status.TotalCalls,
                TotalCallsTime = TimeSpan.FromSeconds(status.TotalCallsSeconds),
                TotalPauseTime = TimeSpan.FromSeconds(status.TotalPauseSeconds),
                TotalReworkingTime = TimeSpan.FromSeconds(status.TotalReworkingSeconds),
                WaitingCallers = status.WaitingCallers,
                ForcedLogoutAt = status.ForcedLogoutAt,
            };
            return response;
        }

        /// <summary>
        /// REST to domain: a missing status, or one not listed, becomes Unknown.
        /// </summary>
        private CallCenterAgentStatusType TranslateAgentStatus(AgentStatus? status)
        {
            if (status.HasValue)
            {
                switch (status)
                {
                    case AgentStatus.OFFLINE:
                        return CallCenterAgentStatusType.Offline;
                    case AgentStatus.ACTIVE:
                        return CallCenterAgentStatusType.Active;
                    case AgentStatus.PAUSED:
                        return CallCenterAgentStatusType.Paused;
                    case AgentStatus.INREWORK:
                        return CallCenterAgentStatusType.Reworking;
                }
            }
            return CallCenterAgentStatusType.Unknown;
        }

        /// <summary>
        /// Domain to REST: Unknown and any other unlisted value are sent as OFFLINE.
        /// </summary>
        private AgentStatus TranslateAgentStatus(CallCenterAgentStatusType status)
        {
            switch (status)
            {
                case CallCenterAgentStatusType.Offline:
                    return AgentStatus.OFFLINE;

                case CallCenterAgentStatusType.Active:
                    return AgentStatus.ACTIVE;

                case CallCenterAgentStatusType.Paused:
                    return AgentStatus.PAUSED;

                case CallCenterAgentStatusType.Reworking:
                    return AgentStatus.INREWORK;

                default:
                    return AgentStatus.OFFLINE;
            }
        }

        /// <summary>
        /// Turns a returned status into the flag values that TranslateCallType(int) reads: outgoing
        /// and forbidden outgoing give 1, missed gives 2, received gives 4, and anything else gives
        /// 0. GetCallHistoryAsync skips entries that get 0.
        /// </summary>
        private int TranslateCallType(CallHistoryStatusModel type)
        {
            switch (type)
            {
                case CallHistoryStatusModel.Outgoing:
                case CallHistoryStatusModel.Outgoing_Forbidden:
                    return 1;

                case CallHistoryStatusModel.Incoming_Received:
                    return 4;

                case CallHistoryStatusModel.Incoming_Missed:
                    return 2;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps phonebook number types member by member to the PluginBase types used in
        /// PhonebookEntry numbers. Any unlisted value becomes Unknown.
        /// </summary>
        private PluginBase.PhoneNumberType TranslateNumberType(PhoneBookNumberTypeModel type)
        {
            switch (type)
            {
                case PhoneBookNumberTypeModel.UNKNOWN:
                    return PhoneNumberType.Unknown;

                case PhoneBookNumberTypeModel.TEXTPHONE:
                    return PhoneNumberType.Textphone;

                case PhoneBookNumberTypeModel.TELEX:
                    return PhoneNumberType.Telex;

                case PhoneBookNumberTypeModel.RADIO:
                    return PhoneNumberType.Radio;

                case PhoneBookNumberTypeModel.PRIVATE_2:
                    return PhoneNumberType.Private2;

                case PhoneBookNumberTypeModel.PRIVATE:
                    return PhoneNumberType.Private;

                case PhoneBookNumberTypeModel.PAGER:
                    return PhoneNumberType.Pager;

                case PhoneBookNumberTypeModel.OTHER_4:
                    return PhoneNumberType.Other4;

                case PhoneBookNumberTypeModel.OTHER_3:
                    return PhoneNumberType.Other3;

                case PhoneBookNumberTypeModel.OTHER_2:
                    return PhoneNumberType.Other2;

                case PhoneBookNumberTypeModel.OTHER:
                    return PhoneNumberType.Other;

                case PhoneBookNumberTypeModel.MOBILE_2:
                    return PhoneNumberType.Mobile2;

                case PhoneBookNumberTypeModel.MOBILE:
                    return PhoneNumberType.Mobile;

                case PhoneBookNumberTypeModel.MAIN:
                    return PhoneNumberType.Main;

                case PhoneBookNumberTypeModel.ISDN:
                    return PhoneNumberType.Isdn;

                case PhoneBookNumberTypeModel.INTERN:
                    return PhoneNumberType.Intern;

                case PhoneBookNumberTypeModel.FAX_PRIVATE:
                    return PhoneNumberType.FaxPrivate;

                case PhoneBookNumberTypeModel.FAX_OTHER:
                    return PhoneNumberType.FaxOther;

                case PhoneBookNumberTypeModel.FAX_BUSINESS:
                    return PhoneNumberType.FaxBusiness;

                case PhoneBookNumberTypeModel.COMPANY:
                    return PhoneNumberType.Company;

                case PhoneBookNumberTypeModel.CAR:
                    return PhoneNumberType.Car;

                case PhoneBookNumberTypeModel.CALLBACK:
                    return PhoneNumberType.Callback;

                case PhoneBookNumberTypeModel.BUSINESS_2:
                    return PhoneNumberType.Business2;

                case PhoneBookNumberTypeModel.BUSINESS:
                    return PhoneNumberType.Business;

                case PhoneBookNumberTypeModel.ASSISTANT:
                    return PhoneNumberType.Assistant;

                default:
                    return PhoneNumberType.Unknown;
            }
        }

        /// <summary>
        /// Same member-by-member mapping as TranslateNumberType, but into the contact number type
        /// used by ContactNextGeneration. Unlisted values become Unknown.
        /// </summary>
        private ContactNumberTypes.NumberType TranslateNumberType2(PhoneBookNumberTypeModel type)
        {
            switch (type)
            {
                case PhoneBookNumberTypeModel.UNKNOWN:
                    return ContactNumberTypes.NumberType.Unknown;

                case PhoneBookNumberTypeModel.TEXTPHONE:
                    return ContactNumberTypes.NumberType.Textphone;

                case PhoneBookNumberTypeModel.TELEX:
                    return ContactNumberTypes.NumberType.Telex;

                case PhoneBookNumberTypeModel.RADIO:
                    return ContactNumberTypes.NumberType.Radio;

                case PhoneBookNumberTypeModel.PRIVATE_2:
                    return ContactNumberTypes.NumberType.Private2;

                case PhoneBookNumberTypeModel.PRIVATE:
                    return ContactNumberTypes.NumberType.Private;

                case PhoneBookNumberTypeModel.PAGER:
                    return ContactNumberTypes.NumberType.Pager;

                case PhoneBookNumberTypeModel.OTHER_4:
                    return ContactNumberTypes.NumberType.Other4;

                case PhoneBookNumberTypeModel.OTHER_3:
                    return ContactNumberTypes.NumberType.Other3;

                case PhoneBookNumberTypeModel.OTHER_2:
                    return ContactNumberTypes.NumberType.Other2;

                case PhoneBookNumberTypeModel.OTHER:
                    return ContactNumberTypes.NumberType.Other;

                case PhoneBookNumberTypeModel.MOBILE_2:
                    return ContactNumberTypes.NumberType.Mobile2;

                case PhoneBookNumberTypeModel.MOBILE:
                    return ContactNumberTypes.NumberType.Mobile;

                case PhoneBookNumberTypeModel.MAIN:
                    return ContactNumberTypes.NumberType.Main;

                case PhoneBookNumberTypeModel.ISDN:
                    return ContactNumberTypes.NumberType.Isdn;

                case PhoneBookNumberTypeModel.INTERN:
                    return ContactNumberTypes.NumberType.Intern;

                case PhoneBookNumberTypeModel.FAX_PRIVATE:
                    return ContactNumberTypes.NumberType.FaxPrivate;

                case PhoneBookNumberTypeModel.FAX_OTHER:
                    return ContactNumberTypes.NumberType.FaxOther;

                case PhoneBookNumberTypeModel.FAX_BUSINESS:
                    return ContactNumberTypes.NumberType.FaxBusiness;

                case PhoneBookNumberTypeModel.COMPANY:
                    return ContactNumberTypes.NumberType.Company;

                case PhoneBookNumberTypeModel.CAR:
                    return ContactNumberTypes.NumberType.Car;

                case PhoneBookNumberTypeModel.CALLBACK:
                    return ContactNumberTypes.NumberType.Callback;

                case PhoneBookNumberTypeModel.BUSINESS_2:
                    return ContactNumberTypes.NumberType.Business2;

                case PhoneBookNumberTypeModel.BUSINESS:
                    return ContactNumberTypes.NumberType.Business;

                case PhoneBookNumberTypeModel.ASSISTANT:
                    return ContactNumberTypes.NumberType.Assistant;

                default:
                    return ContactNumberTypes.NumberType.Unknown;
            }
        }

        /// <summary>
        /// Inverse of the overload above, used when sending contacts; an unlisted type is sent as
        /// UNKNOWN. Both directions must be kept in step when a member is added to either enum.
        /// </summary>
        private PhoneBookNumberTypeModel TranslateNumberType2(ContactNumberTypes.NumberType type)
        {
            switch (type)
            {
                case ContactNumberTypes.NumberType.Unknown:
                    return PhoneBookNumberTypeModel.UNKNOWN;

                case ContactNumberTypes.NumberType.Textphone:
                    return PhoneBookNumberTypeModel.TEXTPHONE;

                case ContactNumberTypes.NumberType.Telex:
                    return PhoneBookNumberTypeModel.TELEX;

                case ContactNumberTypes.NumberType.Radio:
                    return PhoneBookNumberTypeModel.RADIO;

                case ContactNumberTypes.NumberType.Private2:
                    return PhoneBookNumberTypeModel.PRIVATE_2;

                case ContactNumberTypes.NumberType.Private:
                    return PhoneBookNumberTypeModel.PRIVATE;

                case ContactNumberTypes.NumberType.Pager:
                    return PhoneBookNumberTypeModel.PAGER;

                case ContactNumberTypes.NumberType.Other4:
                    return PhoneBookNumberTypeModel.OTHER_4;

                case ContactNumberTypes.NumberType.Other3:
                    return PhoneBookNumberTypeModel.OTHER_3;

                case ContactNumberTypes.NumberType.Other2:
                    return PhoneBookNumberTypeModel.OTHER_2;

                case ContactNumberTypes.NumberType.Other:
                    return PhoneBookNumberTypeModel.OTHER;

                case ContactNumberTypes.NumberType.Mobile2:
                    return PhoneBookNumberTypeModel.MOBILE_2;

                case ContactNumberTypes.NumberType.Mobile:
                    return PhoneBookNumberTypeModel.MOBILE;

                case ContactNumberTypes.NumberType.Main:
                    return PhoneBookNumberTypeModel.MAIN;

                case ContactNumberTypes.NumberType.Isdn:
                    return PhoneBookNumberTypeModel.ISDN;

                case ContactNumberTypes.NumberType.Intern:
                    return PhoneBookNumberTypeModel.INTERN;

                case ContactNumberTypes.NumberType.FaxPrivate:
                    return PhoneBookNumberTypeModel.FAX_PRIVATE;

                case ContactNumberTypes.NumberType.FaxOther:
                    return PhoneBookNumberTypeModel.FAX_OTHER;

                case ContactNumberTypes.NumberType.FaxBusiness:
                    return PhoneBookNumberTypeModel.FAX_BUSINESS;

                case ContactNumberTypes.NumberType.Company:
                    return PhoneBookNumberTypeModel.COMPANY;

                case ContactNumberTypes.NumberType.Car:
                    return PhoneBookNumberTypeModel.CAR;

                case ContactNumberTypes.NumberType.Callback:
                    return PhoneBookNumberTypeModel.CALLBACK;

                case ContactNumberTypes.NumberType.Business2:
                    return PhoneBookNumberTypeModel.BUSINESS_2;

                case ContactNumberTypes.NumberType.Business:
                    return PhoneBookNumberTypeModel.BUSINESS;

                case ContactNumberTypes.NumberType.Assistant:
                    return PhoneBookNumberTypeModel.ASSISTANT;

                default:
                    return PhoneBookNumberTypeModel.UNKNOWN;
            }
        }



        /// <summary>
        /// Builds a RedirectionProfile from the server's forwarding settings, which must be exactly
        /// two: one INTERNAL and one EXTERNAL. Any other count, or two entries of the same type,
        /// gives null. The delay is used only in SECONDS mode, with missing seconds counting as 0.
        /// In any other mode the delay is 0, so a setting with 20 seconds and another mode yields
        /// 0. Actions map VOICEMAIL to Voicemail, REDIRECT to Number and anything else to No.
        /// </summary>
        private RedirectionProfile TranslateRedirectSettings(ICollection<DialplanRedirectSettingResponse> redirectSettings)
        {
            RedirectionProfile result = null;
            if (redirectSettings != null && redirectSettings.Count == 2)
            {
                // be safe ;-)
                DialplanRedirectSettingResponse internSetting = null;
                DialplanRedirectSettingResponse externSetting = null;
                // If a type appears twice, the later entry wins, and the null check below then
                // catches the missing other type.
                foreach (DialplanRedirectSettingResponse redirectSetting in redirectSettings)
                {
                    if (redirectSetting.Type == DialplanRedirectSettingTypeModel.INTERNAL)
                    {
                        internSetting = redirectSetting;
                    }
                    if (redirectSetting.Type == DialplanRedirectSettingTypeModel.EXTERNAL)
                    {
                        externSetting = redirectSetting;
                    }
                }
                if (internSetting != null && externSetting != null)
                {
                    // The constructor arguments are positional: two leading true flags, then the
                    // external group, then the internal group. Each group gives the additional
                    // number, the delay, the ring-additional flag, the busy target, the
                    // unreachable target, the unreachable action and the busy action. A missing
                    // MobileStatus counts as false.
                    result = new RedirectionProfile(
                        true,
                        true, // intern active
                        externSetting.MobileNumber,
                        (externSetting.Mode == DialplanRedirectSettingModeModel.SECONDS) ? externSetting.UnaccessibleSeconds ?? 0 : 0,
                        externSetting.MobileStatus ?? false,
                        externSetting.RedirectSipBusy,
                        externSetting.RedirectSip,
                        (externSetting.Action == DialplanRedirectSettingActionModel.VOICEMAIL) ? RedirectionProfile.RedirectionAction.Voicemail : ((externSetting.Action == DialplanRedirectSettingActionModel.REDIRECT) ? RedirectionProfile.RedirectionAction.Number : RedirectionProfile.RedirectionAction.No),
                        (externSetting.ActionBusy == DialplanRedirectSettingActionModel.VOICEMAIL) ? RedirectionProfile.RedirectionAction.Voicemail : ((externSetting.ActionBusy == DialplanRedirectSettingActionModel.REDIRECT) ? RedirectionProfile.RedirectionAction.Number : RedirectionProfile.RedirectionAction.No),
                        internSetting.MobileNumber,
                        (internSetting.Mode == DialplanRedirectSettingModeModel.SECONDS) ? internSetting.UnaccessibleSeconds ?? 0 : 0,
                        internSetting.MobileStatus ?? false,
                        internSetting.RedirectSipBusy,
                        internSetting.RedirectSip,
                        (internSetting.Action == DialplanRedirectSettingActionModel.VOICEMAIL) ? RedirectionProfile.RedirectionAction.Voicemail : ((internSetting.Action == DialplanRedirectSettingActionModel.REDIRECT) ? RedirectionProfile.RedirectionAction.Number : RedirectionProfile.RedirectionAction.No),
                        (internSetting.ActionBusy == DialplanRedirectSettingActionModel.VOICEMAIL) ? RedirectionProfile.RedirectionAction.Voicemail : ((internSetting.ActionBusy == DialplanRedirectSettingActionModel.REDIRECT) ? RedirectionProfile.RedirectionAction.Number : RedirectionProfile.RedirectionAction.No)
                        );
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse of the overload above: turns a profile into a request with two settings,
        /// internal first and external second. Actions map Voicemail to VOICEMAIL, Number to
        /// REDIRECT and anything else to NONE, and the delay is sent as stored. A null profile
        /// gives null.
        /// </summary>
        private DialplanRedirectSettingsRequest TranslateRedirectSettings(RedirectionProfile redirectionProfile)
        {
            DialplanRedirectSettingsRequest result = null;
            if (redirectionProfile != null)
            {
                result = new DialplanRedirectSettingsRequest();

                DialplanRedirectSettingRequest internSetting = new DialplanRedirectSettingRequest()
                {
                    Action = (redirectionProfile.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail) ? DialplanRedirectSettingActionModel.VOICEMAIL : ((redirectionProfile.InternActionUnaccessible == RedirectionProfile.RedirectionAction.Number) ? DialplanRedirectSettingActionModel.REDIRECT : DialplanRedirectSettingActionModel.NONE),
                    ActionBusy = (redirectionProfile.InternActionBusy == RedirectionProfile.RedirectionAction.Voicemail) ? DialplanRedirectSettingActionModel.VOICEMAIL : ((redirectionProfile.InternActionBusy == RedirectionProfile.RedirectionAction.Number) ? DialplanRedirectSettingActionModel.REDIRECT : DialplanRedirectSettingActionModel.NONE),
                    MobileNumber = redirectionProfile.InternAdditionalNumber,
                    MobileStatus = redirectionProfile.InternRingAdditionalNumber,
                    RedirectSip = redirectionProfile.InternTargetNumberUnaccessible,
                    RedirectSipBusy = redirectionProfile.InternTargetNumberBusy,
                    UnaccessibleSeconds = redirectionProfile.InternDelay,
                    Type = DialplanRedirectSettingTypeModel.INTERNAL
                };

                DialplanRedirectSettingRequest externSetting = new DialplanRedirectSettingRequest()
                {
                    Action = (redirectionProfile.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Voicemail) ? DialplanRedirectSettingActionModel.VOICEMAIL : ((redirectionProfile.ExternActionUnaccessible == RedirectionProfile.RedirectionAction.Number) ? DialplanRedirectSettingActionModel.REDIRECT : DialplanRedirectSettingActionModel.NONE),
                    ActionBusy = (redirectionProfile.ExternActionBusy == RedirectionProfile.RedirectionAction.Voicemail) ? DialplanRedirectSettingActionModel.VOICEMAIL : ((redirectionProfile.ExternActionBusy == RedirectionProfile.RedirectionAction.Number) ? DialplanRedirectSettingActionModel.REDIRECT : DialplanRedirectSettingActionModel.NONE),
                    MobileNumber = redirectionProfile.ExternAdditionalNumber,
                    MobileStatus = redirectionProfile.ExternRingAdditionalNumber,
                    RedirectSip = redirectionProfile.ExternTargetNumberUnaccessible,
                    RedirectSipBusy = redirectionProfile.ExternTargetNumberBusy,
                    UnaccessibleSeconds = redirectionProfile.ExternDelay,
                    Type = DialplanRedirectSettingTypeModel.EXTERNAL
                };

                // The internal setting is added before the external one, so the request always
                // lists them in that order.
                result.Settings.Add(internSetting);
                result.Settings.Add(externSetting);
            }

            return result;
        }

        /// <summary>
        /// Converts one provisioned setting to the domain Setting. It is static and internal, so it
        /// needs no instance. Both Sip and any unlisted level become User. The value is typed by
        /// its content: numeric text becomes an Int32, true or false in any letter case becomes a
        /// bool, and everything else stays a string; for example, "7" gives 7 and "False" gives
        /// false.
        /// </summary>
        internal static QUAROZO.Domain.Models.Settings.Setting ParseProvisionSetting(ProvisionSettingResponse responseItem)
        {
            var settingItem = new QUAROZO.Domain.Models.Settings.Setting(responseItem.KeyName)
            {
                ClientOnly = responseItem.ClientOnly,
                KeyId = responseItem.KeyId,
                KeyName = responseItem.KeyName,
                Readonly = responseItem.Required,
            };

            switch (responseItem.ProvisionLevel)
            {
                case ModelProvisionLevel.Global:
                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Global;
                    break;
                case ModelProvisionLevel.Customer:
                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Customer;
                    break;
                case ModelProvisionLevel.Section:
                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.Section;
                    break;
                case ModelProvisionLevel.Sip:
                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.User;
                    break;
                default:
                    settingItem.ProvisionLevel = QUAROZO.Domain.Models.Settings.Setting.ProvisionLevelType.User;
                    break;
            }

            // If IsNumeric accepts text outside the Int32 range, Convert.ToInt32 throws
            // OverflowException. In GetAllProvisionedSettingsAsync, that exception is not caught
            // by the WebserviceException handler.
            if (VariousUtils.IsNumeric(responseItem.Value))
            {
                settingItem.Value = Convert.ToInt32(responseItem.Value);
            }
            else if (responseItem.Value.ToLower() == "true" || responseItem.Value.ToLower() == "false")
            {
                settingItem.Value = Convert.ToBoolean(responseItem.Value.ToLower());
            }
            else
            {
                settingItem.Value = responseItem.Value;
            }

            return settingItem;
        }

        /// <summary>
        /// Decodes the call-type bitmask into server filters, one for each set bit: 1 outgoing, 4
        /// received, 2 missed, 32 forbidden outgoing, 16 enum calls, 8 private calls. For example,
        /// 7 gives outgoing, received and missed, and 0 gives an empty filter list.
        /// </summary>
        private ICollection<CallHistoryRequestTypeFilter> TranslateCallType(int type)
        {
            ICollection<CallHistoryRequestTypeFilter> returnVal = new List<CallHistoryRequestTypeFilter>();

            if ((type & 1) == 1) returnVal.Add(CallHistoryRequestTypeFilter.Outgoing);
            if ((type & 4) == 4) returnVal.Add(CallHistoryRequestTypeFilter.Incoming_Received);
            if ((type & 2) == 2) returnVal.Add(CallHistoryRequestTypeFilter.Incoming_Missed);
            if ((type & 32) == 32) returnVal.Add(CallHistoryRequestTypeFilter.Outgoing_Forbidden);
            if ((type & 16) == 16) returnVal.Add(CallHistoryRequestTypeFilter.Enum_Call);
            if ((type & 8) == 8) returnVal.Add(CallHistoryRequestTypeFilter.Private_Call);

            return returnVal;
        }

        /// <summary>
        /// REST to domain callback status; any unlisted value becomes NoCallbackRequested.
        /// </summary>
        private CallerHistoryInfoCallbackStatusType TranslateCallerHistoryInfoCallbackStatus(CallerHistoryInfoCallbackStatusRepresentation status)
        {
            switch (status)
            {
                case CallerHistoryInfoCallbackStatusRepresentation.NO_CALLBACK_REQUESTED:
                    return CallerHistoryInfoCallbackStatusType.NoCallbackRequested;

                case CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_REQUESTED:
                    return CallerHistoryInfoCallbackStatusType.CallbackRequested;

                case CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_IN_PROGRESS:
                    return CallerHistoryInfoCallbackStatusType.CallbackInProgress;

                case CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_COMPLETED:
                    return CallerHistoryInfoCallbackStatusType.CallbackCompleted;

                default:
                    return CallerHistoryInfoCallbackStatusType.NoCallbackRequested;
            }
        }

        /// <summary>
        /// Domain to REST, the inverse of the overload above; any unlisted value becomes
        /// NO_CALLBACK_REQUESTED.
        /// </summary>
        private CallerHistoryInfoCallbackStatusRepresentation TranslateCallerHistoryInfoCallbackStatus(CallerHistoryInfoCallbackStatusType status)
        {
            switch (status)
            {
                case CallerHistoryInfoCallbackStatusType.NoCallbackRequested:
                    return CallerHistoryInfoCallbackStatusRepresentation.NO_CALLBACK_REQUESTED;

                case CallerHistoryInfoCallbackStatusType.CallbackRequested:
                    return CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_REQUESTED;

                case CallerHistoryInfoCallbackStatusType.CallbackInProgress:
                    return CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_IN_PROGRESS;

                case CallerHistoryInfoCallbackStatusType.CallbackCompleted:
                    return CallerHistoryInfoCallbackStatusRepresentation.CALLBACK_COMPLETED;

                default:
                    return CallerHistoryInfoCallbackStatusRepresentation.NO_CALLBACK_REQUESTED;
            }
        }

        /// <summary>
        /// REST to domain queue call status; any unlisted value becomes Completed.
        /// </summary>
        private QueueCallStatusType TranslateQueueCallStatus(QueueCallStatusRepresentation status)
        {
            switch (status)
            {
                case QueueCallStatusRepresentation.IN_CONVERSATION:
                    return QueueCallStatusType.InConversation;

                case QueueCallStatusRepresentation.COMPLETED:
                    return QueueCallStatusType.Completed;

                case QueueCallStatusRepresentation.WAITING:
                    return QueueCallStatusType.Waiting;

                case QueueCallStatusRepresentation.MISSED:
                    return QueueCallStatusType.Missed;

                default:
                    return QueueCallStatusType.Completed;
            }
        }

        /// <summary>
        /// Domain to REST queue call status; any unlisted value becomes COMPLETED.
        /// </summary>
        private QueueCallStatusRepresentation TranslateQueueCallStatus(QueueCallStatusType status)
        {
            switch (status)
            {
                case QueueCallStatusType.InConversation:
                    return QueueCallStatusRepresentation.IN_CONVERSATION;

                case QueueCallStatusType.Completed:
                    return QueueCallStatusRepresentation.COMPLETED;

                case QueueCallStatusType.Waiting:
                    return QueueCallStatusRepresentation.WAITING;

                case QueueCallStatusType.Missed:
                    return QueueCallStatusRepresentation.MISSED;

                default:
                    return QueueCallStatusRepresentation.COMPLETED;
            }
        }

        /// <summary>
        /// Queue callback from AsyncQueue. Each queued delegate is invoked and awaited, so this
        /// method finishes only when the delegate's task does, and anything the delegate throws
        /// comes out of this method.
        /// </summary>
        protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            await queuedObject.Invoke();
        }

        /// <summary>
        /// Exchanges a quick-login code for credentials against the given server, before any login.
        /// It builds its own Service, set up like the one in LoginAsync, so the shared Service and
        /// its tokens stay untouched. When the code is VALID, the returned refresh token is
        /// immediately traded for an access token. Returns null when cancelled, when there is no
        /// answer, or on any WebserviceException. There is no token refresh and no retry.
        /// </summary>
        public async Task<QuickLoginResult> ResolveQuickLoginCodeAsync(string url, string loginCode, CancellationToken cancellationToken)
        {
            return await Task.Run(async () =>
            {
                // Initialisiere einen lokalen Service (ohne globale State-Änderung!)
                Service service = new Service();

                // The same https and trailing-slash rules as at login are applied to the url
                // argument.
                service.BaseUrl = BuildServerUrl(url);
                service.RestServicePath = _restServicePath;
                service.UAProductName = "TeamSIPWin";
                service.UAProductVersion = Utils.Version;
                service.UAComment = Utils.BuildUserAgentComment();
                // Init is given no login profile, unlike the shared Service in LoginAsync.
                service.Init(null);

                // Cancellation is checked after the local Service is set up but before any request
                // is sent.
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                QuickLoginResult result = null;
                log.Debug("ResolveQuickLoginCodeAsync");

                try
                {
                    QuickLoginCredentialsRepresentation response = await service.ResolveQuickLoginCodeAsync(loginCode, cancellationToken)
                                                              .ConfigureAwait(false);

                    if (response != null)
                    {
                        string accessToken = string.Empty;
                        // Only a VALID code leads to an access-token request. For every other
                        // state AccessToken stays empty, and Status tells the caller the reason.
                        if (response.Status == QuickLoginCodeStateRepresentation.VALID)
                        {
                            accessToken = await service.GetAccessTokenWithRefreshTokenAsync(response.Result?.RefreshToken ?? string.Empty);
                        }

                        // When Result is missing, the user name and both tokens become empty
                        // strings and the remaining usage count falls back to -1. The status is
                        // mapped by TranslateQuickLoginResultState.
                        result = new QuickLoginResult()
                        {
                            Username = response.Result?.Username ?? string.Empty,
                            RefreshToken = response.Result?.RefreshToken ?? string.Empty,
                            AccessToken = accessToken,
                            QuickLoginCodeRemainingUsageCount = response.Result?.QuickLoginCodeRemainingUsageCount ?? -1,
                            QuickLoginCodeValidUntil = response.Result?.QuickLoginCodeValidUntil,
                            Status = TranslateQuickLoginResultState(response.Status)
                        };
                    }
                }
                catch (WebserviceException)
                {
                    // The error code is not inspected: every WebserviceException is logged, and
                    // the result stays null.
                    log.Error("Fehler beim Aufruf von ResolveQuickLoginCodeAsync");
                }

                return result;
            });
        }

        /// <summary>
        /// Maps the server's quick-login code states one to one; any unlisted value becomes
        /// Unknown.
        /// </summary>
        internal static QuickLoginResultStateType TranslateQuickLoginResultState(QuickLoginCodeStateRepresentation status)
        {
            switch (status)
            {
                case QuickLoginCodeStateRepresentation.VALID:
                    return QuickLoginResultStateType.Valid;
                case QuickLoginCodeStateRepresentation.FAILED:
                    return QuickLoginResultStateType.Failed;
                case QuickLoginCodeStateRepresentation.INVALIDATED:
                    return QuickLoginResultStateType.Invalidated;
                case QuickLoginCodeStateRepresentation.TIME_EXPIRED:
                    return QuickLoginResultStateType.TimeExpired;
                case QuickLoginCodeStateRepresentation.USAGE_COUNTER_EXCEEDED:
                    return QuickLoginResultStateType.UsageCounterExceeded;
                default:
                    return QuickLoginResultStateType.Unknown;
            }
        }

        /// <summary>
        /// Reads the callback record attached to one queue call log entry of a customer: callback
        /// status, comment, linked history ids, timestamps and version. Timestamps are parsed from
        /// UTC text into local time. There is no login wait. Returns null when cancelled, when
        /// there is no answer, or on failure, and refreshed tokens are both saved and announced.
        /// </summary>
        public async Task<CallHistoryInfo> FindQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                CallHistoryInfo result = null;
                log.Debug("FindQueueLogEntryInfoAsync");

                try
                {
                    CallerHistoryInfoRepresentation response = await _service.FindQueueLogEntryInfoAsync(customerId, queueCallLogId, cancellationToken)
                                                              .ConfigureAwait(false);

                    if (response != null)
                    {
                        result = new CallHistoryInfo()
                        {
                            CallbackStatus = TranslateCallerHistoryInfoCallbackStatus(response.CallbackStatus),
                            CallHistoryId = response.CallHistoryId,
                            Comment = response.Comment,
                            CreatedTimestamp = response.CreatedTimestamp.ParseUtcDateTimeStringToLocalTime(),
                            LastModifiedCallbackStatusTimestamp = response.LastModifiedCallbackStatusTimestamp.ParseUtcDateTimeStringToLocalTime(),
                            Id = response.Id,
                            OutgoingCallHistoryId = response.OutgoingCallHistoryId,
                            QueueCallLogId = response.QueueCallLogId,
                            Version = response.Version
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            // Refreshed tokens are announced as well as saved, as in the
                            // account-info calls.
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            result = await FindQueueLogEntryInfoAsync(customerId, queueCallLogId, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von FindQueueLogEntryInfoAsync");
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Stores a callback record for a queue call log entry and returns the server's copy. A
        /// record without an Id is created and one with an Id is updated, so the same method serves
        /// both cases. Version is sent as given. Returns null when cancelled, when there is no
        /// answer, or on failure.
        /// </summary>
        public async Task<CallHistoryInfo> UpdateQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CallHistoryInfo info, CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                CallHistoryInfo result = null;
                log.Debug("UpdateQueueLogEntryInfoAsync");

                try
                {
                    // The callback status goes through the domain-to-REST translator. Local
                    // timestamps are turned into UTC text, and a missing timestamp is sent as the
                    // DateTime with a tick count of zero, the DateTime minimum.
                    CallerHistoryInfoRepresentation request = new CallerHistoryInfoRepresentation()
                    {
                        CallbackStatus = TranslateCallerHistoryInfoCallbackStatus(info.CallbackStatus),
                        CallHistoryId = info.CallHistoryId,
                        Comment = info.Comment,
                        CreatedTimestamp = VariousUtils.GetUtcDateTimeStringFromLocalTime(info.CreatedTimestamp ?? new DateTime(default)),
                        LastModifiedCallbackStatusTimestamp = VariousUtils.GetUtcDateTimeStringFromLocalTime(info.LastModifiedCallbackStatusTimestamp ?? new DateTime(default)),
                        Id = info.Id,
                        OutgoingCallHistoryId = info.OutgoingCallHistoryId,
                        QueueCallLogId = info.QueueCallLogId,
                        Version = info.Version
                    };

                    CallerHistoryInfoRepresentation response = null;
                    // No Id means the record does not exist on the server yet, so it is created;
                    // otherwise it is updated, addressed by customer and log id.
                    if (!request.Id.HasValue)
                    {
                        response = await _service.CreateQueueLogEntryInfoAsync(customerId, queueCallLogId, request, cancellationToken)
                             .ConfigureAwait(false);
                    }
                    else
                    {
                        response = await _service.UpdateQueueLogEntryInfoAsync(customerId, queueCallLogId, request, cancellationToken)
                             .ConfigureAwait(false);
                    }

                    // The returned copy carries the server's Id, version and timestamps, which the
                    // input may lack, so a later update should start from this result.
                    if (response != null)
                    {
                        result = new CallHistoryInfo()
                        {
                            CallbackStatus = TranslateCallerHistoryInfoCallbackStatus(response.CallbackStatus),
                            CallHistoryId = response.CallHistoryId,
                            Comment = response.Comment,
                            CreatedTimestamp = response.CreatedTimestamp.ParseUtcDateTimeStringToLocalTime(),
                            LastModifiedCallbackStatusTimestamp = response.LastModifiedCallbackStatusTimestamp.ParseUtcDateTimeStringToLocalTime(),
                            Id = response.Id,
                            OutgoingCallHistoryId = response.OutgoingCallHistoryId,
                            QueueCallLogId = response.QueueCallLogId,
                            Version = response.Version
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            result = await UpdateQueueLogEntryInfoAsync(customerId, queueCallLogId, info, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von UpdateQueueLogEntryInfoAsync");
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Searches a customer's queue call log with paging, sorting, text search, a time range,
        /// and section, agent, queue, call-status and callback-status filters. Search attributes
        /// are converted by enum cast, and the two status sets through the Translate helpers.
        /// Returns an empty list (not null) when cancelled, and an empty list on failure. Every
        /// returned entry has InfoData: the server's record when present, otherwise a placeholder.
        /// </summary>
        public async Task<ICollection<QueueCallHistoryItem>> FindQueueLogEntriesAsync(
                                                                            int customerId, int? page, int? size,
                                                                            IEnumerable<string> sort, string searchText, IEnumerable<QueueLogSearchTextAttributeType> searchAttributes,
                                                                            string callTimeFrom, string callTimeTill, int? sectionId, int? agentUseraccountId,
                                                                            IEnumerable<int> queueIds, IEnumerable<QueueCallStatusType> statusSet, IEnumerable<CallerHistoryInfoCallbackStatusType> callbackStatusSet,
                                                                            CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {

                ICollection<QueueCallHistoryItem> queueCallHistoryItems = new List<QueueCallHistoryItem>();

                _applicationBase.WebserviceLoginWaitHandle.WaitOne();
                if (cancellationToken.IsCancellationRequested)
                {
                    return queueCallHistoryItems;
                }

                log.Debug("FindQueueLogEntriesAsync");

                try
                {
                    // searchAttributes, statusSet and callbackStatusSet must not be null, because
                    // Select runs on them directly. queueIds is passed on as given.
                    PageResponseQueueCallHistoryListEntryRepresentation queueCallHistory =
                        await _service.FindQueueLogEntriesAsync(customerId, page, size,
                                                                sort, searchText, 
                                                                searchAttributes.Select(item => (SearchTextAttributeRepresentation)item).ToList(), 
                                                                callTimeFrom, callTimeTill, sectionId, agentUseraccountId, queueIds,
                                                                statusSet.Select(item => TranslateQueueCallStatus(item)).ToList(), 
                                                                callbackStatusSet.Select(item => TranslateCallerHistoryInfoCallbackStatus(item)).ToList(), 
                                                                cancellationToken)
                                      .ConfigureAwait(false);

                    if (queueCallHistory != null)
                    {
                        // Content is enumerated without a null check, so a page answer must carry
                        // its list.
                        foreach (QueueCallHistoryListEntryRepresentation entry in queueCallHistory.Content.AsEnumerable())
                        {
                            // Call and wait durations go through ParseDuration, the call time is
                            // converted from UTC text to local time, and the status uses
                            // TranslateQueueCallStatus.
                            QueueCallHistoryItem queueCallHistoryItem = new QueueCallHistoryItem()
                            {
                                AgentExtension = entry.AgentExtension,
                                AgentFirstName = entry.AgentFirstName,
                                AgentLastName = entry.AgentLastName,
                                AgentUserAccountId = entry.AgentUserAccountId,
                                CallDuration = entry.CallDuration.ParseDuration(),
                                CallerName = entry.CallerName,
                                CallerNumber = entry.CallerNumber,
                                CallLogId = entry.CallLogId,
                                CallStatus = TranslateQueueCallStatus(entry.Status),
                                CallTime = entry.CallTime.ParseUtcDateTimeStringToLocalTime(),
                                CustomerId = entry.CustomerId,
                                QueueId = entry.QueueId,
                                QueueName = entry.QueueName,
                                QueueNumber = entry.QueueNumber,
                                SectionId = entry.SectionId,
                                SectionName = entry.SectionName,
                                WaitDuration = entry.WaitDuration.ParseDuration(),
                            };
                            
                            if (entry.InfoData != null)
                            {
                                queueCallHistoryItem.InfoData = new CallHistoryInfo()
                                {
                                    CallHistoryId = entry.InfoData.CallHistoryId,
                                    CallbackStatus = TranslateCallerHistoryInfoCallbackStatus(entry.InfoData.CallbackStatus),
                                    Comment = entry.InfoData.Comment,
                                    Id = entry.InfoData.Id,
                                    OutgoingCallHistoryId = entry.InfoData.OutgoingCallHistoryId,
                                    QueueCallLogId = entry.InfoData.QueueCallLogId,
                                    Version = entry.InfoData.Version,
                                    CreatedTimestamp = entry.InfoData.CreatedTimestamp.ParseUtcDateTimeStringToLocalTime(),
                                    LastModifiedCallbackStatusTimestamp = entry.InfoData.LastModifiedCallbackStatusTimestamp.ParseUtcDateTimeStringToLocalTime()
                                };
                            }
                            else
                            {
                                // With this placeholder, InfoData is never null on the returned
                                // items. Its Id is unset, so passing it to
                                // UpdateQueueLogEntryInfoAsync takes the create path.
                                queueCallHistoryItem.InfoData = new CallHistoryInfo()
                                {
                                    CallbackStatus = CallerHistoryInfoCallbackStatusType.NoCallbackRequested
                                };
                            }

                            queueCallHistoryItems.Add(queueCallHistoryItem);
                        }
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                        }

                        // The retry passes the original, unconverted filter sequences. Its list
                        // replaces the empty one and is never null, because cancellation also
                        // returns an empty list.
                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            queueCallHistoryItems = await FindQueueLogEntriesAsync(customerId, page, size, sort, searchText, searchAttributes, callTimeFrom, callTimeTill, sectionId, agentUseraccountId, queueIds, statusSet, callbackStatusSet, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von FindQueueLogEntriesAsync");
                    }
                }

                return queueCallHistoryItems;
            });
        }


        /// <summary>
        /// Reads one queue call log entry by customer and log id, and maps it the same way
        /// FindQueueLogEntriesAsync maps each page entry, including the placeholder InfoData. There
        /// is no login wait. Returns null when cancelled, when there is no answer, or on failure,
        /// and refreshed tokens are saved and announced.
        /// </summary>
        public async Task<QueueCallHistoryItem> FindQueueLogEntryAsync(
                                                                            int customerId, int queueCallLogId, 
                                                                            CancellationToken cancellationToken, bool isRetrying = false)
        {
            return await Task.Run(async () =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                QueueCallHistoryItem result = null;
                log.Debug("FindQueueLogEntryAsync");

                try
                {
                    QueueCallHistoryListEntryRepresentation response =
                        await _service.FindQueueLogEntryAsync(customerId, queueCallLogId, cancellationToken)
                                      .ConfigureAwait(false);

                    if (response != null)
                    {
                        // The InfoData branch mirrors the list search: the server's record when
                        // present, otherwise a placeholder with NoCallbackRequested and no Id.
                        result = new QueueCallHistoryItem()
                        {
                            AgentExtension = response.AgentExtension,
                            AgentFirstName = response.AgentFirstName,
                            AgentLastName = response.AgentLastName,
                            AgentUserAccountId = response.AgentUserAccountId,
                            CallDuration = response.CallDuration.ParseDuration(),
                            CallerName = response.CallerName,
                            CallerNumber = response.CallerNumber,
                            CallLogId = response.CallLogId,
                            CallStatus = TranslateQueueCallStatus(response.Status),
                            CallTime = response.CallTime.ParseUtcDateTimeStringToLocalTime(),
                            CustomerId = response.CustomerId,
                            QueueId = response.QueueId,
                            QueueName = response.QueueName,
                            QueueNumber = response.QueueNumber,
                            SectionId = response.SectionId,
                            SectionName = response.SectionName,
                            WaitDuration = response.WaitDuration.ParseDuration(),
                            InfoData = response.InfoData == null
                                ? new CallHistoryInfo()
                                {
                                    CallbackStatus = CallerHistoryInfoCallbackStatusType.NoCallbackRequested
                                }
                                : new CallHistoryInfo()
                                {
                                    CallHistoryId = response.InfoData.CallHistoryId,
                                    CallbackStatus = TranslateCallerHistoryInfoCallbackStatus(response.InfoData.CallbackStatus),
                                    Comment = response.InfoData.Comment,
                                    Id = response.InfoData.Id,
                                    OutgoingCallHistoryId = response.InfoData.OutgoingCallHistoryId,
                                    QueueCallLogId = response.InfoData.QueueCallLogId,
                                    Version = response.InfoData.Version,
                                    CreatedTimestamp = response.InfoData.CreatedTimestamp.ParseUtcDateTimeStringToLocalTime(),
                                    LastModifiedCallbackStatusTimestamp = response.InfoData.LastModifiedCallbackStatusTimestamp.ParseUtcDateTimeStringToLocalTime()
                                }
                        };
                    }
                }
                catch (WebserviceException ex)
                {
                    if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                    {
                        if (ex.ExtendedData != null)
                        {
                            Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                            SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                            // Refreshed tokens are both stored and announced before the single
                            // retry.
                            _applicationBase.EVENTS.RaiseLoginTokenUpdate(tokens.Item1, tokens.Item2);
                        }

                        if (!isRetrying)
                        {
                            // Wir versuchen es noch einmal - neue Tokens sind ja geholt worden
                            result = await FindQueueLogEntryAsync(customerId, queueCallLogId, cancellationToken, true).ConfigureAwait(false);
                        }
                        else
                        {
                            log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                        }
                    }
                    else if (ex.ErrorCode == Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    {
                        HandleInvalidGrant();
                    }
                    else
                    {
                        log.Error("Fehler beim Aufruf von FindQueueLogEntryAsync");
                    }
                }

                return result;
            });
        }
    }
}
