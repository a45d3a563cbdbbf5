/*
 * Keeps the phone's calls in a dictionary keyed by the engine's call id and turns SIP events from
 * the application's event hub into call-state changes, tones, UI events and outward notifications.
 * The constructor subscribes the On... handlers and starts the inherited queue, and Dispose(true)
 * unsubscribes them. SIP event handlers update the Call objects and then pass them to
 * NotifyCallState, which informs the headset, the event connector (through the queue), the Outlook
 * plug and the DATEV controller. Public actions such as MakeCallAsync, PhoneOff, Hold, Transfer,
 * conference and recording send commands to SIPInterface, and the resulting state arrives back
 * through the handlers. The call dictionary, the conference id set and the active call id are
 * shared by all of these, together with a dial-blocking flag and timers for call list refresh and
 * dead-call removal.
 */
using Newtonsoft.Json;
using PluginBase;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Datev;
using QUAROZO.Domain.Models.IPC;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Services.Datev;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Datev.Cti.Buddylib;
using static QUAROZO.Domain.Models.IPC.OutlookMessages.CallState;
using static QUAROZO.Domain.Services.Logging.LoggerService;
using static QUAROZO.Domain.Services.Settings.Settings;
using Localization = QUAROZO.Language.Localization;
using OutlookMessages = QUAROZO.Domain.Models.IPC.OutlookMessages;

namespace QUAROZO.Domain.Services.Phone
{
    /// <summary>
    /// Deriving from AsyncQueue lets slow notifications be handed to Enqueue as Func&lt;Task&gt;
    /// items, which HandleQueuedObjectAsync invokes and awaits instead of the SIP event thread
    /// doing the work itself.
    /// </summary>
    public class Telephony : SfTechGrp.Utils.Utils.AsyncQueue<Func<Task>>, IDisposable
    {
        /// <summary>
        /// Selects which branch of NotifyCallState runs and so which outward messages are sent for
        /// a call.
        /// </summary>
        private enum CallAction
        {
            Alerting,
            Incoming,
            Established,
            Cleared
        }

        /// <summary>
        /// MakeCallAsync sets Outgoing on calls it creates; OnAlerting switches a call to Incoming
        /// when the dialled number starts with the configured pickup prefix.
        /// </summary>
        public enum CallDirectionType
        {
            Incoming,
            Outgoing
        }

        /// <summary>
        /// OnCleared casts the engine's integer reason to this type, and unlisted numbers fall into
        /// the default branch of its switch. NotifyCallState casts the value to
        /// EventConnectorCallEndReason, so the numeric value is what is passed on.
        /// </summary>
        public enum CallEndReason
        {
            CallEndReasonEndedByRefusal = 1,
            CallEndReasonEndedByLocalOrRemoteUser = 2,
            CallEndReasonEndedByCallerAbort = 3,
            CallEndReasonEndedByNoUser = 4,
            CallEndReasonEndedByCapabilityExchange = 5,
            CallEndReasonEndedByCallForwarded = 6,
            CallEndReasonEndedBySecurityDenial = 7,
            CallEndReasonEndedByRemoteBusy = 8,
            CallEndReasonEndedByUnreachable = 9,
            CallEndReasonEndedByTemporaryFailure = 10,
            CallEndReasonEndedByQ931Cause = 11,
            CallEndReasonEndedByOutOfService = 12,
            CallEndReasonEndedByCallCompletedElsewhere = 13,
            CallEndReasonEndedByLeavedConference = 14,
            CallEndReasonEndedByLocalBusy = 15,
            CallEndReasonUndefined = 999
        }

        /// <summary>
        /// Given by OnIncoming and used there to choose between the intern and extern ringing tone
        /// for the first call.
        /// </summary>
        public enum CallType
        {
            Intern,
            Extern
        }

        /// <summary>
        /// OnSIPPresenceInfo casts the engine's status integer to this type and maps each value to
        /// a ContactStatus.Phone; any other number is logged as a warning.
        /// </summary>
        public enum PhonePresenceState
        {
            Offline = 0,
            Ringing = 1,
            Ready = 2,
            Busy = 3
        }

        /// <summary>
        /// Error codes the phone engine returns from Dial instead of a call id.
        /// </summary>
        public enum ExitCode
        {
            /// <summary>
            /// HandleDialError turns these values into the name shown in the dial error; any other
            /// negative id is reported as Unknown.
            /// </summary>
            MediaError = -1,
            AudioDeviceError = -2,
            VideoDeviceError = -3,
            SIPError = -4,
            NATError = -5,
            NotRegisteredError = -6
        }

        private static readonly LoggerService log = GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so one lock is shared by every Telephony instance. AddCall, RemoveCall, GetCall,
        /// GetActiveCall, GetTransferCall, SetActiveCallId, StartConference, EndConference and
        /// DisableOtherCalls take it. C# locks are re-entrant, so GetCall calls made inside those
        /// locked loops do not deadlock.
        /// </summary>
        private static readonly object s_calllistLock = new object();
        /// <summary>
        /// Guards only the _selfDestructTimers dictionary.
        /// </summary>
        private static readonly object _selfDestructTimerLock = new object();

        private ApplicationBaseX _applicationBase;
        /// <summary>
        /// While true, MakeCallAsync returns -1 without dialling. MakeCallAsync sets it for 1.5
        /// seconds and SetDialBlocking for _diallingBlockingTimeMillis after a call clears.
        /// </summary>
        private bool _makeCallLock;
        /// <summary>
        /// One-shot timer that UpdateCalllists re-arms so that bursts of events produce a single
        /// call list refresh.
        /// </summary>
        private System.Threading.Timer _timer = null;
        /// <summary>
        /// One-shot timer that clears _makeCallLock. It is created, re-armed and disposed only
        /// inside Dispatcher.Invoke.
        /// </summary>
        private System.Threading.Timer _blockingDialTimer = null;

        #region Properties

        /// <summary>
        /// Holds the number exactly as passed to MakeCallAsync, before sanitising or E.164
        /// formatting. It is set once the number passes the whitespace check, even if dialling
        /// fails afterwards.
        /// </summary>
        public string LastDialedNumber => _lastDialedNumber;

        /// <summary>
        /// Calls known to this class, keyed by the engine's call id. OnIncoming and a successful
        /// MakeCallAsync add entries, and RemoveCall (through CleanupCall) removes them.
        /// </summary>
        private Dictionary<int, Call> _activeCalls = new Dictionary<int, Call>();
        /// <summary>
        /// Ids of calls the engine accepted into the conference. RemoveCall removes an id here too,
        /// so a cleared call cannot stay listed.
        /// </summary>
        private HashSet<int> _conferenceCalls = new HashSet<int>();
        /// <summary>
        /// -1 means no active call. GetActiveCall looks the id up in _activeCalls and returns null
        /// when it is not there.
        /// </summary>
        private int _activeCallId = -1;
        private readonly int _diallingBlockingTimeMillis = 1000;
        /// <summary>
        /// At most one pending timer per call id, started for Busy or Congestion calls and removed
        /// by CleanupSelfDestructTimerForCall.
        /// </summary>
        private Dictionary<int, Timer> _selfDestructTimers = new Dictionary<int, Timer>();
        #endregion

        private string _lastDialedNumber = "";
        private string _debugId = Guid.NewGuid().ToString();

        /// <summary>
        /// The event hub is held by the application singleton and keeps references to these
        /// handlers, so Dispose must run to detach them. BeginQueueing starts processing items
        /// given to Enqueue.
        /// </summary>
        public Telephony()
        {
            _applicationBase = ApplicationBaseX.Instance();
            _applicationBase.EVENTS.OnSIPAlerting += OnAlerting;
            _applicationBase.EVENTS.OnSIPIncoming += OnIncoming;
            _applicationBase.EVENTS.OnSIPEstablished += OnEstablished;
            _applicationBase.EVENTS.OnSIPCleared += OnCleared;
            _applicationBase.EVENTS.OnSIPHold += OnHold;
            _applicationBase.EVENTS.OnSIPRetrieve += OnRetrieved;
            _applicationBase.EVENTS.OnSIPPresenceInfo += OnSIPPresenceInfo;
            _applicationBase.EVENTS.OnSIPUpdateCallData += OnUpdateCallData;
            _applicationBase.EVENTS.OnSIPMWIReceived += OnSIPMWIReceived;
            _applicationBase.EVENTS.MyPhoneStatusChanged += OnMyPhoneStatusChanged;
            BeginQueueing();
        }

        /// <summary>
        /// Handlers are detached only when disposing is true. base.Dispose then handles the queue's
        /// own teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _applicationBase.EVENTS.OnSIPAlerting -= OnAlerting;
                _applicationBase.EVENTS.OnSIPIncoming -= OnIncoming;
                _applicationBase.EVENTS.OnSIPEstablished -= OnEstablished;
                _applicationBase.EVENTS.OnSIPCleared -= OnCleared;
                _applicationBase.EVENTS.OnSIPHold -= OnHold;
                _applicationBase.EVENTS.OnSIPRetrieve -= OnRetrieved;
                _applicationBase.EVENTS.OnSIPPresenceInfo -= OnSIPPresenceInfo;
                _applicationBase.EVENTS.OnSIPUpdateCallData -= OnUpdateCallData;
                _applicationBase.EVENTS.OnSIPMWIReceived -= OnSIPMWIReceived;
                _applicationBase.EVENTS.MyPhoneStatusChanged -= OnMyPhoneStatusChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns Idle whenever GetActiveCall finds nothing, for example while _activeCallId is -1
        /// or points at a removed call.
        /// </summary>
        public CallStateType CurrentState
        {
            get
            {
                Call activeCall = GetActiveCall();
                return activeCall != null ? activeCall.CallState : CallStateType.Idle;
            }
        }

        /// <summary>
        /// An Idle status schedules a debounced call list refresh. In CTI mode it also tells TAPI
        /// to hang up, passing null instead of a call.
        /// </summary>
        private void OnMyPhoneStatusChanged(ContactStatus.Phone state)
        {
            if (state == ContactStatus.Phone.Idle)
            {
                UpdateCalllists();
            }

            if (_applicationBase.IsCTI && state == ContactStatus.Phone.Idle)
            {
                _applicationBase.TAPI.HangupCall(null);
            }
        }

        /// <summary>
        /// Returns true if any tracked call is in TransferRequestTarget. Transfer sets that state,
        /// and so does OnEstablished for CTI calls with a target. The loop reads the dictionary
        /// without taking s_calllistLock.
        /// </summary>
        public bool IsInTransferWorkflow()
        {
            foreach (var call in _activeCalls)
            {
                if (call.Value.CallState == CallStateType.TransferRequestTarget)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnSIPPresenceInfo(string user, int status)
        {
            // The integer is cast without a range check; values other than 0 to 3 reach the
            // default branch.
            PhonePresenceState sipPhonePresence = (PhonePresenceState)status;
            log.DebugEx(1, $"OnSIPPresenceInfo: {user} ({sipPhonePresence})");

            switch (sipPhonePresence)
            {
                case PhonePresenceState.Offline:
                    SetPhoneState(user, ContactStatus.Phone.Unknown);
                    break;
                case PhonePresenceState.Ready:
                    SetPhoneState(user, ContactStatus.Phone.Idle);
                    break;
                case PhonePresenceState.Ringing:
                    SetPhoneState(user, ContactStatus.Phone.Ringing);
                    break;
                case PhonePresenceState.Busy:
                    SetPhoneState(user, ContactStatus.Phone.Busy);
                    break;
                default:
                    log.Warn("Got an unhandled SIP presence value " + Convert.ToString(status) + " for user " + user);
                    break;
            }
        }

        /// <summary>
        /// The message counts are not used; a new voicemail only schedules the same debounced
        /// refresh as an idle phone.
        /// </summary>
        public void OnSIPMWIReceived(int newMsgs, int oldMsgs)
        {
            UpdateCalllists();
        }

        /// <summary>
        /// Overwrites number and name from the engine and raises Updating. A CTI call, recognised
        /// by a non-empty CtiTarget, gets an empty Name instead of the engine's name.
        /// </summary>
        private void OnUpdateCallData(string number, string name, int callId)
        {
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }
            call.Number = number;
            call.Name = string.IsNullOrEmpty(call.CtiTarget) ? name : "";
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Updating));
        }

        /**
         * Notify call (de-)activation
         */

        private void NotifyCallState(Call call, CallAction action)
        {
            // Sends one call event to the headset, the event connector, the Outlook plug and the
            // DATEV controller. Only the event connector calls go through Enqueue; the others run
            // on the caller's thread. The auto DATEV check reads two settings, and a missing
            // setting counts as false.
            switch (action)
            {
                case CallAction.Alerting:
                    _applicationBase.HeadsetWrapper?.SetConnected(call.Id, call.Number, "");
                    // The EventConnectorCallInfo is built inside the lambda, so it reads the
                    // call's fields when the queued item runs, not when it is enqueued.
                    Enqueue(() => EventConnectorManager.Instance().NotifyOutgoingCallAsync(_applicationBase, new EventConnectorCallInfo()
                    { 
                        CallId = call.Id, 
                        UniqueCallId = call.UniqueId,
                        CallDirection = EventConnectorCallDirection.Outgoing,
                        CallerName = call.Name,
                        CallerNumber = call.Number,
                        CallStartTime = call.StartTime,
                        CallEndTime = call.EndTime,
                        CallConnectedTime = call.ConnectedTime,
                        MyNumber = ApplicationBaseX.Instance().MyNumber,
                        MyName = ApplicationBaseX.Instance().MyHumanReadableName,
                        IsIntern = IsIntern(call.Number)
                    }));
                    // An outgoing call is reported to Outlook as a CallState message in the
                    // Ringing state, with the call's name as caller id.
                    _applicationBase.OutlookPlug.SendMessage(OutlookMessages.CallState.ID, JsonConvert.SerializeObject( new OutlookMessages.CallState
                    {
                        CallID = call.Id,
                        CallerId = call.Name,
                        State = States.Ringing
                    }));
                    if (DatevHelper.DecideForAutoDatevAction(_applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatev)) ?? false, _applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatevOnlyAdressaten)) ?? false, call))
                    {
                        _applicationBase.DatevController?.NewCall(call);
                    }
                    AppCenterHelper.TrackEvent("OutgoingCall");
                    break;
                case CallAction.Incoming:
                    // Incoming calls set the headset ringing with number and name. Alerting and
                    // Established instead set it connected with an empty name.
                    _applicationBase.HeadsetWrapper?.SetRinging(call.Id, call.Number, call.Name);
                    Enqueue(() => EventConnectorManager.Instance().NotifyIncomingCallAsync(_applicationBase, new EventConnectorCallInfo()
                    { 
                        CallId = call.Id, 
                        UniqueCallId = call.UniqueId,
                        CallDirection = EventConnectorCallDirection.Incoming,
                        CallerName = call.Name,
                        CallerNumber = call.Number,
                        CallStartTime = call.StartTime,
                        CallEndTime = call.EndTime,
                        CallConnectedTime = call.ConnectedTime,
                        MyNumber = ApplicationBaseX.Instance().MyNumber,
                        MyName = ApplicationBaseX.Instance().MyHumanReadableName,
                        IsIntern = IsIntern(call.Number)
                    }));
                    // An incoming call uses the separate IncomingCall message, which carries the
                    // number as well as the name.
                    _applicationBase.OutlookPlug.SendMessage(OutlookMessages.IncomingCall.ID, JsonConvert.SerializeObject( new OutlookMessages.IncomingCall
                    {
                        CallerName = call.Name,
                        CallerNumber = call.Number,
                        CallID = call.Id,
                    }));
                    if (DatevHelper.DecideForAutoDatevAction(_applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatev)) ?? false, _applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatevOnlyAdressaten)) ?? false, call))
                    {
                        _applicationBase.DatevController?.NewCall(call);
                    }
                    AppCenterHelper.TrackEvent("IncomingCall");
                    break;
                case CallAction.Established:
                    _applicationBase.HeadsetWrapper?.SetConnected(call.Id, call.Number, "");
                    Enqueue(() => EventConnectorManager.Instance().NotifyEstablishedCallAsync(_applicationBase, new EventConnectorCallInfo()
                    { 
                        CallId = call.Id, 
                        UniqueCallId = call.UniqueId, 
                        CallDirection = call.CallDirection == CallDirectionType.Incoming? EventConnectorCallDirection.Incoming : EventConnectorCallDirection.Outgoing,
                        CallerName = call.Name,
                        CallerNumber = call.Number,
                        CallStartTime = call.StartTime,
                        CallEndTime = call.EndTime,
                        CallConnectedTime = call.ConnectedTime,
                        MyNumber = ApplicationBaseX.Instance().MyNumber,
                        MyName = ApplicationBaseX.Instance().MyHumanReadableName,
                        IsIntern = IsIntern(call.Number)
                    }));
                    _applicationBase.OutlookPlug.SendMessage(OutlookMessages.CallState.ID, JsonConvert.SerializeObject( new OutlookMessages.CallState
                    {
                        CallID = call.Id,
                        CallerId = call.Name,
                        State = States.Talking
                    }));
                    // A call with DatevCallData gets the talking state and a Begin time copied
                    // from StartTime. The DATEV controller is informed only if the auto action
                    // check passes.
                    if (call?.DatevCallData != null)
                    {
                        call.DatevCallData.CallState = ENUM_CALLSTATE.CST_TALKING;
                        call.DatevCallData.Begin = call.StartTime;
                        if (DatevHelper.DecideForAutoDatevAction(_applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatev)) ?? false, _applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatevOnlyAdressaten)) ?? false, call))
                        {
                            _applicationBase.DatevController?.CallStateChanged(call);
                        }
                    }
                    break;
                case CallAction.Cleared:
                    // When the remote side was busy, an outgoing-call notification is queued
                    // first. The thread then sleeps 2 seconds before the cleared notification is
                    // built and queued.
                    if (call.CallEndReason == CallEndReason.CallEndReasonEndedByRemoteBusy)
                    {
                        Enqueue(() => EventConnectorManager.Instance().NotifyOutgoingCallAsync(_applicationBase, new EventConnectorCallInfo()
                        { 
                            CallId = call.Id, 
                            UniqueCallId = call.UniqueId, 
                            CallDirection = EventConnectorCallDirection.Outgoing,
                            CallerName = call.Name,
                            CallerNumber = call.Number,
                            CallStartTime = call.StartTime,
                            CallEndTime = call.EndTime,
                            CallConnectedTime = call.ConnectedTime,
                            MyNumber = ApplicationBaseX.Instance().MyNumber,
                            MyName = ApplicationBaseX.Instance().MyHumanReadableName,
                            IsIntern = IsIntern(call.Number)
                        }));
                        Thread.Sleep(2000);
                    }
                    // This info object is filled now, so later changes to the call do not reach
                    // it. Duration runs from StartTime, set at alerting or incoming, to EndTime,
                    // so ringing time is included; for example, 10:00:00 to 10:02:30 gives 150.
                    var eventConnectorCallInfo = new EventConnectorCallInfo()
                    {
                        CallId = call.Id, 
                        UniqueCallId = call.UniqueId, 
                        CallDirection = call.CallDirection == CallDirectionType.Incoming ? EventConnectorCallDirection.Incoming : EventConnectorCallDirection.Outgoing,
                        CallerName = call.Name,
                        CallerNumber = call.Number,
                        CallStartTime = call.StartTime,
                        CallEndTime = call.EndTime,
                        CallConnectedTime = call.ConnectedTime,
                        CallEndReason = (EventConnectorCallEndReason)call.CallEndReason,
                        Duration = (int)(call.EndTime - call.StartTime).TotalSeconds,
                        MyNumber = ApplicationBaseX.Instance().MyNumber,
                        MyName = ApplicationBaseX.Instance().MyHumanReadableName,
                        IsIntern = IsIntern(call.Number)
                    };
                    // A caller abort is reported as cancelled ringing. Every other end reason,
                    // busy included, is reported as a cleared call.
                    if (call.CallEndReason == CallEndReason.CallEndReasonEndedByCallerAbort)
                    {
                        Enqueue(() => EventConnectorManager.Instance().NotifyCancelledRingingAsync(_applicationBase, eventConnectorCallInfo));
                    }
                    else
                    {
                        Enqueue(() => EventConnectorManager.Instance().NotifyClearedCallAsync(_applicationBase, eventConnectorCallInfo));
                    }
                    _applicationBase.OutlookPlug.SendMessage(OutlookMessages.ClearCall.ID, JsonConvert.SerializeObject(new OutlookMessages.ClearCall
                    {
                        CallId = call.Id,
                    }));
                    if (call?.DatevCallData != null)
                    {
                        call.DatevCallData.End = call.EndTime;
                        // Only a call whose DATEV state reached CST_TALKING in Established becomes
                        // CST_IDLE; a call never connected becomes CST_MISSED. AddCall runs
                        // whenever DatevCallData exists, while CallStateChanged also needs the
                        // auto action check.
                        call.DatevCallData.CallState = (call.DatevCallData.CallState == ENUM_CALLSTATE.CST_TALKING) ? ENUM_CALLSTATE.CST_IDLE : ENUM_CALLSTATE.CST_MISSED;
                        _applicationBase.DatevController?.AddCall(call);
                        if (DatevHelper.DecideForAutoDatevAction(_applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatev)) ?? false, _applicationBase.Settings.GetBoolValue(typeof(SettingAutoCommitDatevOnlyAdressaten)) ?? false, call))
                        {
                            _applicationBase.DatevController?.CallStateChanged(call);
                        }
                    }
                    break;
            }
        }

        /*
         * Event listeners for SIP state events
         */

        private void OnAlerting(int callId, string number, bool earlyMedia)
        {
            // Handles the far end of a call that MakeCallAsync already registered starting to
            // ring. An id this class does not track is logged and ignored.
            log.Debug("OnAlerting: " + number);
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }

            string pickupPrefix = _applicationBase.Settings.GetStringValue(typeof(SettingPickupPrefix));
            // The number must be strictly longer than the prefix. With prefix "*8", "*812" marks
            // the call Incoming, while "*8" alone does not.
            if (!string.IsNullOrEmpty(pickupPrefix) && number.Length > pickupPrefix.Length && number.Substring(0, pickupPrefix.Length) == pickupPrefix)
            {
                call.CallDirection = CallDirectionType.Incoming;
            }

            call.CallState = CallStateType.Alerting;
            call.IsEarlyMedia = earlyMedia;
            // StartTime is reset here, so an outgoing call's duration counts from the moment the
            // far end starts ringing.
            call.StartTime = DateTime.Now;
            SetActiveCallId(call.Id);
            _applicationBase.TAPI.SetCall(call);
            // The local ringback tone plays only when the engine reports no early media, because
            // in that case the remote side is not sending its own audio.
            _applicationBase.AudioDeviceService.PlayAlerting(!earlyMedia);
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Alerting));
            VariousUtils.BlockScreensaver(true);
            // Waits for DatevCallData to be built, so NotifyCallState below already sees it.
            Task.Run(() => call.DatevCallData = DatevHelper.BuildDatevCallData(call)).Wait();
            NotifyCallState(call, CallAction.Alerting);
        }

        private void OnIncoming(string number, string name, string redirectName, string redirectNumber, int callId, CallType type)
        {
            // In CTI mode two bits of SettingCtiSignal decide separately whether tones are played
            // and whether the call is tracked at all. Outside CTI mode both always happen.
            log.Debug("OnIncoming: " + number);
            int previousActiveCallId = -1;

            // The bit test needs the whole mask to be set; a missing setting counts as 0, which
            // disables both tone and GUI handling in CTI mode.
            if (!_applicationBase.IsCTI || ((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalRinging) == s_CtiSignalRinging)
            {
                // The first call rings with the intern or extern tone according to its type. When
                // a call already exists, PlayAnklopfen is used and the current active id is
                // remembered so focus can be given back.
                if (!HasCalls())
                {
                    if (type == CallType.Intern)
                    {
                        _applicationBase.AudioDeviceService.PlayRingingIntern(true);
                    }
                    else
                    {
                        _applicationBase.AudioDeviceService.PlayRingingExtern(true);
                    }
                }
                else
                {
                    _applicationBase.AudioDeviceService.PlayAnklopfen(true);
                    previousActiveCallId = _activeCallId;
                }
            }

            // Without the GUI bit in CTI mode no Call object is created. Later events for this id
            // then hit the null checks in the other handlers and are only logged.
            if (!_applicationBase.IsCTI || ((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) == s_CtiSignalGui)
            {
                Call call = new Call()
                {
                    Id = callId,
                    Number = number,
                    Name = name,
                    RedirectName = redirectName,
                    RedirectNumber = redirectNumber,
                    CallType = type,
                    CallState = CallStateType.Ringing,
                    StartTime = DateTime.Now,
                };
                Task.Run(() => call.DatevCallData = DatevHelper.BuildDatevCallData(call)).Wait();
                AddCall(call);
                // A single call becomes active. With other calls present, focus returns to the
                // call that was active before, but only if the tone branch above recorded it;
                // otherwise _activeCallId is left as it was.
                if (_activeCalls.Count == 1)
                {
                    SetActiveCallId(call.Id);
                }
                else if (previousActiveCallId >= 0)
                {
                    SetActiveCallId(previousActiveCallId);
                }
                _applicationBase.TAPI.SetCall(call);
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Ringing));
                ActiveCallsChangedEventArgs eventArgs = new ActiveCallsChangedEventArgs(_activeCalls.Count, new int[] { call.Id }, null);
                _applicationBase.EVENTS.RaiseActiveCallsChanged(eventArgs);
                _applicationBase.EVENTS.RaiseDisplayInfo("IncomingCall", Localization.GetString("AppInfo_IncomingCall"));
                NotifyCallState(call, CallAction.Incoming);
            }
        }

        private void OnEstablished(string number, string name, int callId)
        {
            // Runs when a call connects, whether incoming or outgoing. An unknown id is logged and
            // ignored.
            log.Debug("OnEstablished: " + number);
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }
            call.CallState = CallStateType.Active;
            call.Name = name;
            call.Number = number;
            call.ConnectedTime = DateTime.Now;
            // A connected call takes on the global mute state. Without mute, the configured
            // microphone gain, 100 if unset, is applied to every tracked call, not only this one.
            if (_applicationBase.IsMicroMuted)
            {
                MuteAllCalls(true);
            }
            else
            {
                SetMicrophoneGainForAllCalls(_applicationBase.Settings.GetIntValue(typeof(SettingGainLevelMicrophone)) ?? 100);
            }
            // In CTI mode the outgoing call has connected to the user's own CTI device. It is then
            // marked TransferRequestTarget and passed to Transfer with the real number. With only
            // this call tracked, Transfer reaches its blind-transfer branch; with exactly two
            // calls, BypassTransfer performs an attended transfer to the other call instead.
            if (_applicationBase.IsCTI)
            {
                if (call.CallDirection == CallDirectionType.Outgoing)
                {
                    if (!string.IsNullOrWhiteSpace(call.CtiTarget))
                    {
                        call.CallState = CallStateType.TransferRequestTarget;
                        Transfer(call.Id, call.CtiTarget);
                    }
                    else
                    {
                        log.Error("No target for CTI call");
                        HangupActiveCall(call);
                    }
                }
            }
            else
            {
                _applicationBase.TAPI.SetCall(call);
            }
            // All four tones are stopped, whatever state the call came from.
            _applicationBase.AudioDeviceService.PlayAlerting(false);
            _applicationBase.AudioDeviceService.PlayRingingIntern(false);
            _applicationBase.AudioDeviceService.PlayRingingExtern(false);
            _applicationBase.AudioDeviceService.PlayAnklopfen(false);
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Active));
            SetActiveCallId(call.Id);
            _applicationBase.EVENTS.RaiseRemoveInfo("IncomingCall");
            VariousUtils.BlockScreensaver(true);
            NotifyCallState(call, CallAction.Established);
        }

        private void OnCleared(int callId, int reason)
        {
            // The engine's integer reason is cast without checking; unknown values are handled by
            // the default branch below.
            CallEndReason callEndReason = (CallEndReason)reason;
            log.Debug($"OnCleared: Call-ID {Convert.ToString(callId)} ({callEndReason})");

            // Ringing tones and the incoming-call info are cleared before the call lookup, so they
            // stop even when the call is not tracked, as with CTI calls that have no GUI.
            if (callEndReason == CallEndReason.CallEndReasonEndedByCallCompletedElsewhere || callEndReason == CallEndReason.CallEndReasonEndedByCallerAbort)
            {
                _applicationBase.EVENTS.RaiseRemoveInfo("IncomingCall");
                _applicationBase.AudioDeviceService.PlayRingingIntern(false);
                _applicationBase.AudioDeviceService.PlayRingingExtern(false);
                _applicationBase.AudioDeviceService.PlayAnklopfen(false);
            }

            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }

            call.EndTime = DateTime.Now;
            call.CallEndReason = callEndReason;

            // Busy and congestion keep the call in the dictionary in a dead state, play a tone and
            // start a 4.5 second timer that calls PhoneOff. The other branches remove the call at
            // once through CleanupCall, except for the SimulatedCTI case.
            switch (callEndReason)
            {
                case CallEndReason.CallEndReasonEndedByRemoteBusy:
                    _applicationBase.AudioDeviceService.PlayAlerting(false);
                    _applicationBase.AudioDeviceService.PlayBusy(true);
                    call.CallState = CallStateType.Busy;
                    _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Busy));
                    ActivateDeadCallSelfDestructTimer(call.Id);
                    break;
                case CallEndReason.CallEndReasonEndedByCapabilityExchange:
                case CallEndReason.CallEndReasonEndedByUnreachable:
                case CallEndReason.CallEndReasonEndedByTemporaryFailure:
                case CallEndReason.CallEndReasonEndedByQ931Cause:
                case CallEndReason.CallEndReasonUndefined:
                    _applicationBase.AudioDeviceService.PlayCongestion(true);
                    call.CallState = CallStateType.Congestion;
                    _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Congestion));
                    ActivateDeadCallSelfDestructTimer(call.Id);
                    break;
                // The SIP registration is treated as invalid. The call is removed and a reconnect
                // is started in the background after a 500 ms pause, without waiting for it.
                case CallEndReason.CallEndReasonEndedBySecurityDenial:
                    _applicationBase.EVENTS.RaiseDisplayWarning("NoValidSipRegistration", Localization.GetString("Error_NoValidSipRegistration"));
                    CleanupCall(callId);

                    _ = Task.Run(async () =>
                     {
                         Thread.Sleep(500);
                         await _applicationBase.ConnectionManager.SipLoginService.ReconnectAsync();
                     });

                    break;
                case CallEndReason.CallEndReasonEndedByRefusal:
                case CallEndReason.CallEndReasonEndedByNoUser:
                case CallEndReason.CallEndReasonEndedByOutOfService:
                    // The same end reasons are shown as a missing CTI device in CTI mode and as an
                    // invalid target number otherwise.
                    if (_applicationBase.IsCTI)
                    {
                        _applicationBase.EVENTS.RaiseDisplayWarning("MissingCtiDevice", Localization.GetString("Error_MissingCtiDevice"));
                    }
                    else
                    {
                        string error = Localization.GetString("Error_NoValidCallTarget");
                        error = error.Replace("%number", call.Number);
                        _applicationBase.EVENTS.RaiseDisplayError("NoValidCallTarget", error);
                    }
                    CleanupCall(callId);
                    break;
                case CallEndReason.CallEndReasonEndedByCallForwarded: // show CTI call in talking state
                    // When this branch is taken, the call stays tracked. SetPhoneState removes it
                    // later, once the user's own number reports Idle.
                    if (_applicationBase.IsCTI && ((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) == s_CtiSignalGui
                        && (_applicationBase.Settings.GetBoolValue(typeof(SettingDisplayCtiInCall)) ?? false))
                    {
                        call.CallState = CallStateType.SimulatedCTI;
                        _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.SimulatedCTI));
                    }
                    else
                    {
                        CleanupCall(callId);
                    }
                    break;
                case CallEndReason.CallEndReasonEndedByCallerAbort:
                    CleanupCall(callId);
                    break;
                case CallEndReason.CallEndReasonEndedByLocalOrRemoteUser:
                case CallEndReason.CallEndReasonEndedByLocalBusy:
                    CleanupCall(callId);
                    break;
                case CallEndReason.CallEndReasonEndedByCallCompletedElsewhere: // show CTI call in talking state
                    if (_applicationBase.IsCTI && ((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) == s_CtiSignalGui
                        && (_applicationBase.Settings.GetBoolValue(typeof(SettingDisplayCtiInCall)) ?? false))
                    {
                        call.CallState = CallStateType.SimulatedCTI;
                        _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.SimulatedCTI));
                    }
                    else
                    {
                        CleanupCall(callId);
                    }
                    break;
                case CallEndReason.CallEndReasonEndedByLeavedConference:
                    CleanupCall(callId);
                    break;
                default:
                    CleanupCall(callId);
                    break;
            }

            // Any tracked call that clears blocks MakeCallAsync for _diallingBlockingTimeMillis.
            SetDialBlocking();

            // TAPI is not told to hang up only in CTI mode with the GUI bit set and an end reason
            // of completed elsewhere or local/remote user. For example, a CTI call with GUI that
            // is forwarded still triggers HangupCall.
            if (!_applicationBase.IsCTI || (((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) != s_CtiSignalGui || (callEndReason != CallEndReason.CallEndReasonEndedByCallCompletedElsewhere && callEndReason != CallEndReason.CallEndReasonEndedByLocalOrRemoteUser)))
            {
                _applicationBase.TAPI.HangupCall(call);
            }
            if (!_applicationBase.IsCTI)
            {
                _applicationBase.TAPI.SetCall(call);
            }
            // Once no call is left, the screensaver is allowed again, and the value returned by
            // ToggleMicrophoneMute(true) becomes the new IsMicroMuted.
            if (_activeCalls.Count == 0)
            {
                VariousUtils.BlockScreensaver(false);
                _applicationBase.IsMicroMuted = _applicationBase.AudioDeviceService.ToggleMicrophoneMute(true);
            }
            ActiveCallsChangedEventArgs eventArgs = new ActiveCallsChangedEventArgs(_activeCalls.Count, null, new int[] { call.Id });
            _applicationBase.EVENTS.RaiseActiveCallsChanged(eventArgs);
            NotifyCallState(call, CallAction.Cleared);

            // The final Idle event is withheld in CTI mode when both the GUI bit and
            // SettingDisplayCtiInCall are set, so the SimulatedCTI state stays visible. For calls
            // already cleaned up, this is a second Idle event after the one CleanupCall raised.
            if (!_applicationBase.IsCTI || (((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) != s_CtiSignalGui || !(_applicationBase.Settings.GetBoolValue(typeof(SettingDisplayCtiInCall)) ?? false)))
            {
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Idle));
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher so that the flag and the timer are only changed on that
        /// thread. Re-arming moves the release forward: two clears 600 ms apart keep dialling
        /// blocked until 1600 ms after the first one.
        /// </summary>
        private void SetDialBlocking()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _makeCallLock = true;
                if (_blockingDialTimer == null)
                {
                    _blockingDialTimer = new Timer(ResetDialBlocking, null, _diallingBlockingTimeMillis, Timeout.Infinite);
                }
                else
                {
                    _blockingDialTimer.Change(_diallingBlockingTimeMillis, Timeout.Infinite);
                }
            });
        }

        /// <summary>
        /// Timer callbacks run on the thread pool, so the reset is marshalled to the dispatcher.
        /// The timer is disposed and set to null there, so the next SetDialBlocking creates a new
        /// one.
        /// </summary>
        private void ResetDialBlocking(object o)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _makeCallLock = false;
                _blockingDialTimer.Dispose();
                _blockingDialTimer = null;
            });
        }

        /// <summary>
        /// Stops the tone that matches the call's current state, removes the call from both
        /// collections and raises Idle. It then either resets the global call state or hands focus
        /// to a remaining call, and finally schedules a call list refresh.
        /// </summary>
        private void CleanupCall(int callId)
        {
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call not found (call-ID = " + Convert.ToString(callId) + ")");
                return;
            }

            if (call.CallState == CallStateType.Alerting)
            {
                _applicationBase.AudioDeviceService.PlayAlerting(false);
            }
            if (call.CallState == CallStateType.Ringing)
            {
                _applicationBase.AudioDeviceService.PlayRingingExtern(false);
                _applicationBase.AudioDeviceService.PlayRingingIntern(false);
                _applicationBase.AudioDeviceService.PlayAnklopfen(false);
            }

            call.CallState = CallStateType.Idle;
            RemoveCall(callId);
            _applicationBase.EVENTS.RaiseRemoveInfo("IncomingCall");
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Idle));
            // After the last call, the headset goes idle, the active id becomes -1,
            // IsCtiTemporaryDisabled is cleared and the transfer warning is removed.
            if (!HasCalls())
            {
                _applicationBase.HeadsetWrapper?.SetIdle();
                SetActiveCallId(-1);
                _applicationBase.IsCtiTemporaryDisabled = false;
                _applicationBase.EVENTS.RaiseRemoveInfo("TransferUnavailableWhileAlerting");
            }
            else
            {
                // The next active call is whichever entry the dictionary enumerates first, not
                // necessarily the call that was active most recently.
                var kvp = _activeCalls.First();
                SetActiveCallId(kvp.Key);
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(kvp.Value, kvp.Value.CallState));
            }

            UpdateCalllists();
        }

        private void OnHold(int callId)
        {
            // Confirms a hold the engine has performed. An unknown id is logged and ignored.
            log.Debug("OnHold: Call-ID " + Convert.ToString(callId));
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }

            // A call that Transfer has already marked TransferRequestTarget keeps that state when
            // the hold confirmation arrives, so the pending transfer is not replaced by a plain
            // Hold.
            if (call.CallState != CallStateType.TransferRequestTarget)
            {
                call.CallState = CallStateType.Hold;
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Hold));
            }
            else
            {
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.TransferRequestTarget));
            }

            _applicationBase.TAPI.SetCall(call);
        }

        private void OnRetrieved(int callId)
        {
            // A retrieved call becomes Active and takes focus, which also ends a
            // TransferRequestTarget state.
            log.Debug("OnRetrieved: Call-ID " + Convert.ToString(callId));
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error("Call object == null (callId = " + Convert.ToString(callId) + ")");
                return;
            }
            call.CallState = CallStateType.Active;
            SetActiveCallId(call.Id);
            _applicationBase.TAPI.SetCall(call);
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Active));
        }

        /*
         * Actions
         */

        public void PhoneOn(int callId = -1)
        {
            // Answers a ringing call: the given call if it is tracked, otherwise the active call.
            // With the default -1 the lookup finds nothing and the active call is used. Only the
            // explicit-call path holds all other calls before answering.
            log.Debug("PhoneOnAsync: Call-ID " + Convert.ToString(callId));
            Call call = GetCall(callId);

            if ((call != null && call.CallState == CallStateType.Ringing) || (call == null && CurrentState == CallStateType.Ringing))
            {
                if (call != null)
                {
                    HoldAllOthers(call.Id);
                    AnswerCall(call);
                }
                else if (CurrentState == CallStateType.Ringing)
                {
                    AnswerCall(GetActiveCall());
                }
            }
        }

        /// <summary>
        /// With -1 and a running conference, every conference member is hung up and the conference
        /// set is emptied. Otherwise the given or active call is ended in the way its state
        /// requires: hang up, local cleanup, reject or retrieve.
        /// </summary>
        public void PhoneOff(int callId = -1)
        {
            log.Debug("PhoneOff: Call-ID " + Convert.ToString(callId));

            if (callId == -1 && IsConferenceActive())
            {
                foreach (var cid in _conferenceCalls)
                {
                    Call call = GetCall(cid);
                    if (call != null)
                    {
                        HangupActiveCall(call);
                    }
                }
                _conferenceCalls.Clear();
                _applicationBase.EVENTS.RaiseConferenceStatusUpdate();
            }
            else
            {
                Call call = GetCall(callId) ?? GetActiveCall();
                if (call != null)
                {
                    // Cancels any pending dead-call timer. When reached from DeadCallSelfDestruct,
                    // this disposes the timer whose callback is running, which does not stop that
                    // callback.
                    CleanupSelfDestructTimerForCall(call.Id);
                    switch (call.CallState)
                    {
                        // A dial tone exists only locally, so the tone is stopped and the state
                        // set to Idle without any engine command or removal from the dictionary.
                        case CallStateType.Dialtone:
                            _applicationBase.AudioDeviceService.PlayDialtone(false);
                            call.CallState = CallStateType.Idle;
                            break;
                        case CallStateType.Active:
                        // These states have a live engine call; Hangup only sends the command, and
                        // OnCleared removes the call.
                        case CallStateType.Alerting:
                        case CallStateType.Hold:
                        case CallStateType.OutgoingStarted:
                            HangupActiveCall(call);
                            break;
                        case CallStateType.Transfer:
                            break;
                        // The engine has already ended these calls, so only local cleanup is
                        // needed.
                        case CallStateType.Busy:
                        case CallStateType.Congestion:
                            HangupDeadCall(call);
                            break;
                        case CallStateType.Idle: // Execute cleanup, if FSM is out of sync
                            HangupActiveCall(call);
                            HangupDeadCall(call);
                            break;
                        case CallStateType.Ringing:
                            RejectCall(call);
                            break;
                        // Ending a call that waits as transfer target retrieves it back instead of
                        // hanging it up.
                        case CallStateType.TransferRequestTarget:
                            RetrieveCall(call);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches by DATEV CallID and ends only the first match. Because both sides may be null, a
        /// null objCallData matches a tracked call that has no DatevCallData.
        /// </summary>
        public void HangupDatevCall(IDatevCtiData objCallData)
        {
            foreach (var call in _activeCalls.Values)
            {
                if (call.DatevCallData?.CallID == objCallData?.CallID)
                {
                    PhoneOff(call.Id);
                    break;
                }
            }
        }

        /// <summary>
        /// Hold commands go to every other tracked call. HoldCall skips calls already on hold.
        /// </summary>
        private void HoldAllOthers(int callId)
        {
            foreach (var test in _activeCalls)
            {
                if (test.Key != callId)
                {
                    HoldCall(test.Value);
                }
            }
        }

        /// <summary>
        /// Falls back to the active call when the id is not tracked.
        /// </summary>
        public void Hold(int callId)
        {
            HoldCall(GetCall(callId) ?? GetActiveCall());
        }

        /// <summary>
        /// Only sends the engine command; the state becomes Hold when OnHold arrives.
        /// </summary>
        private void HoldCall(Call call)
        {
            log.Debug("HoldCall: Call-ID " + Convert.ToString(call?.Id));
            if (call == null)
            {
                log.Error("Cannot hold call. Call object == null");
                return;
            }

            if (call.CallState == CallStateType.Hold)
            {
                log.Warn("Call " + Convert.ToString(call.Id) + " is already on hold");
                return;
            }

            _applicationBase.SIPInterface.Hold(call.Id);
        }

        public void Retrieve(int callId)
        {
            RetrieveCall(GetCall(callId) ?? GetActiveCall());
        }

        /// <summary>
        /// Retrieve is allowed from Hold and from TransferRequestTarget, which lets PhoneOff abort
        /// a pending transfer.
        /// </summary>
        private void RetrieveCall(Call call)
        {
            log.Debug("RetrieveCall: Call-ID " + Convert.ToString(call?.Id));
            if (call == null)
            {
                log.Error("Cannot retrieve call. Call object == null");
                return;
            }

            if (call.CallState != CallStateType.Hold && call.CallState != CallStateType.TransferRequestTarget)
            {
                log.Warn("Call " + Convert.ToString(call.Id) + " is not on hold");
                return;
            }

            _applicationBase.SIPInterface.Retrieve(call.Id);
        }


        /// <summary>
        /// For a conference, allHold ends up true when at least one member is not on hold, and then
        /// every member not on hold is held. Only when all members are already held are they all
        /// retrieved. For example, with two held and one active, the active call gets Hold; with
        /// all three held, all three are retrieved.
        /// </summary>
        public void ToggleHoldCall(int callId = -1)
        {
            log.Debug("ToggleHoldCall: Call-ID " + Convert.ToString(callId));

            if (callId == -1 && IsConferenceActive()) // Conference toggle
            {
                bool allHold = false;
                foreach (var cid in _conferenceCalls)
                {
                    var call = GetCall(cid);
                    if (call != null && call.CallState != CallStateType.Hold)
                    {
                        allHold = true;
                    }
                }

                foreach (var cid in _conferenceCalls)
                {
                    Call call = GetCall(cid);
                    if (call != null)
                    {
                        if (call.CallState == CallStateType.Hold && !allHold)
                        {
                            _applicationBase.SIPInterface.Retrieve(call.Id);
                        }
                        if (call.CallState != CallStateType.Hold && allHold)
                        {
                            _applicationBase.SIPInterface.Hold(call.Id);
                        }
                    }
                }
            }
            else // Toggle single call
            {
                Call call = GetCall(callId);
                if (call == null)
                {
                    log.Error("Cannot toggle hold call. Call object == null");
                    return;
                }

                if (call.CallState == CallStateType.Hold)
                {
                    // Outside a conference, retrieving one call first holds the other active
                    // calls, so only one call is active at a time.
                    if (!IsConferenceActive())
                    {
                        DisableOtherCalls(call.Id);
                    }
                    _applicationBase.SIPInterface.Retrieve(call.Id);
                }
                else
                {
                    _applicationBase.SIPInterface.Hold(call.Id);
                }
            }
        }

        /// <summary>
        /// Applies to every tracked call, including ringing and held ones.
        /// </summary>
        public void MuteAllCalls(bool mute)
        {
            foreach (var call in _activeCalls.Values)
            {
                _applicationBase.SIPInterface.MuteCall(call.Id, mute);
            }
        }

        public void SetMicrophoneGainForAllCalls(int percent)
        {
            foreach (var call in _activeCalls.Values)
            {
                _applicationBase.SIPInterface.SetMicrophoneGain(call.Id, percent);
            }
        }

        public bool HasCalls()
        {
            return _activeCalls.Count > 0;
        }

        public bool HasActiveCall()
        {
            Call call = GetActiveCall();
            return call != null && call.CallState == CallStateType.Active;
        }

        /// <summary>
        /// Compares the stored Number string exactly, without normalising formats.
        /// </summary>
        public bool HasCallWithNumber(string number)
        {
            return _activeCalls.Values.Count(c => c.Number == number) != 0;
        }

        /// <summary>
        /// A null call or an id already present is ignored, so the first Call object for an id is
        /// kept.
        /// </summary>
        private void AddCall(Call call)
        {
            lock (s_calllistLock)
            {
                if (call != null && !_activeCalls.ContainsKey(call.Id))
                {
                    _activeCalls.Add(call.Id, call);
                }
            }
        }

        /// <summary>
        /// Removes the id from both the call dictionary and the conference set; an unknown id
        /// changes nothing.
        /// </summary>
        public void RemoveCall(int callId)
        {
            lock (s_calllistLock)
            {
                _activeCalls.Remove(callId);
                _conferenceCalls.Remove(callId);
            }
        }

        /// <summary>
        /// Every tracked call not yet in the conference is offered to the engine. Calls the engine
        /// refuses are logged and stay outside the conference.
        /// </summary>
        public void StartConference()
        {
            log.Debug("StartConference");

            lock (s_calllistLock)
            {
                foreach (var entry in _activeCalls)
                {
                    Call call = entry.Value;
                    if (!call.IsConference)
                    {
                        AddToConference(call);
                    }
                }
            }

            _applicationBase.EVENTS.RaiseConferenceStatusUpdate();
        }

        /// <summary>
        /// A failure reported by the engine is only logged; the call's flag is still cleared and
        /// the whole set emptied.
        /// </summary>
        public void EndConference()
        {
            log.Debug("EndConference");

            lock (s_calllistLock)
            {
                foreach (var cid in _conferenceCalls)
                {
                    if (!_applicationBase.SIPInterface.RemoveFromConference(cid))
                    {
                        log.Error("Error removing call (id=" + Convert.ToString(cid) + ") from conference");
                    }
                    Call call = GetCall(cid);
                    if (call != null)
                    {
                        call.IsConference = false;
                    }
                }
                _conferenceCalls.Clear();
            }

            _applicationBase.EVENTS.RaiseConferenceStatusUpdate();
        }

        /// <summary>
        /// On success the call is marked Active, because conference members are taken off hold by
        /// joining. A failure leaves the call unchanged.
        /// </summary>
        public void AddToConference(Call call)
        {
            if (!_applicationBase.SIPInterface.AddToConference(call.Id))
            {
                log.Error("Error adding call (id=" + Convert.ToString(call.Id) + ") to conference");
                return;
            }
            call.IsConference = true;
            call.CallState = CallStateType.Active;
            _conferenceCalls.Add(call.Id);
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Active));
        }

        /// <summary>
        /// Returns the engine call id, or -1 when dialling is blocked, the number is blank, CTI
        /// checks fail or the engine returns an error. The lock is set before any check, so even a
        /// rejected blank number blocks dialling for 1.5 seconds. ContinueWith without options also
        /// runs when the shutdown token cancels the delay, so the flag is still released.
        /// </summary>
        public async Task<int> MakeCallAsync(bool isCTI, string number, string callerId, CallData datevCallData = null)
        {
            if (_makeCallLock) return -1;
            _makeCallLock = true;
            _ = Task.Delay(TimeSpan.FromSeconds(1.5), _applicationBase.ApplicationShutdowncancellationToken).ContinueWith(_ => _makeCallLock = false);

            log.Debug("");

            return await Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(number))
                {
                    return -1;
                }
                _lastDialedNumber = number;
                // A number starting with "--" is always only sanitised, even when location info is
                // switched on.
                if (number.Length > 2 && number.Substring(0, 2) == "--")
                {
                    log.Debug("SanitizePhonenumber");

                    number = Formatter.SanitizePhonenumber(number);
                }
                else if (_applicationBase.Settings.GetBoolValue(typeof(SettingUseLocationInfo)) ?? false)
                {
                    log.Debug("FormatPhonenumberE164");

                    // With location info, the trimmed number is formatted to E.164 using the
                    // configured maximum internal length, 0 if unset.
                    number = Formatter.FormatPhonenumberE164(number.Trim(), _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0, true);
                }
                else
                {
                    log.Debug("SanitizePhonenumber");

                    number = Formatter.SanitizePhonenumber(number);
                }

                // No call has id -1, so every active call, or every active conference member, is
                // put on hold before the new call is dialled.
                DisableOtherCalls(-1);
                Call call = null;

                if (isCTI)
                {
                    // Only one CTI call is allowed at a time: the user's own phone must be Idle,
                    // otherwise a warning is shown and the method returns -1.
                    if (PhoneStateHandler.Instance().CurrentPhoneStatus == ContactStatus.Phone.Idle)
                    {
                        string ctiTarget = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCtiDeviceABCD));
                        // The CTI device number is the user's own number followed by
                        // SettingCtiDeviceABCD. An empty setting gives an empty target, which the
                        // check below rejects.
                        ctiTarget = string.IsNullOrWhiteSpace(ctiTarget) ? string.Empty
                            : Utils.GetNumberFromUsername(ApplicationBaseX.Instance().MyUsername) + ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCtiDeviceABCD));
                        if (string.IsNullOrWhiteSpace(ctiTarget) || ctiTarget.Length < 2)
                        {
                            _applicationBase.EVENTS.RaiseDisplayWarning("MissingCtiDeviceSetting", Localization.GetString("AppInfo_MissingCtiDeviceSetting"));
                        }
                        else
                        {
                            string target = number;
                            log.Info("Make CTI call: " + number + " (CTI-device: " + ctiTarget + ")");
                            // The engine dials the CTI device and is given the real number as a
                            // separate argument. The Call stores the device as Number and the real
                            // number as CtiTarget, which OnEstablished later uses to transfer.
                            int callId = _applicationBase.SIPInterface.Dial(ctiTarget, "", target, true);
                            // A negative id is one of the ExitCode values, not a call; it is
                            // reported and nothing is added to the dictionary.
                            if (callId < 0)
                            {
                                HandleDialError(ctiTarget, callId, true);
                                return -1;
                            }
                            else
                            {
                                call = new Call { Id = callId, Number = ctiTarget, CtiTarget = target, CallDirection = CallDirectionType.Outgoing, DatevCallData = datevCallData };
                            }
                        }
                    }
                    else
                    {
                        _applicationBase.EVENTS.RaiseDisplayWarning("WarningOnlyOneCtiCall", Localization.GetString("AppInfo_WarningOnlyOneCtiCall"));
                    }
                }
                else
                {
                    log.Info("Make call: " + number);
                    int callId = _applicationBase.SIPInterface.Dial(number, "", "", false);
                    if (callId < 0)
                    {
                        HandleDialError(number, callId, false);
                        return -1;
                    }
                    else
                    {
                        call = new Call { Id = callId, Number = number, CtiTarget = "", CallDirection = CallDirectionType.Outgoing, DatevCallData = datevCallData };
                    }
                }
                // The call is tracked as soon as the engine accepts it and is shown as PreAlerting
                // until OnAlerting arrives.
                if (call != null)
                {
                    AddCall(call);
                    SetActiveCallId(call.Id);
                    _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.PreAlerting));
                    ActiveCallsChangedEventArgs eventArgs = new ActiveCallsChangedEventArgs(_activeCalls.Count, new int[] { call.Id }, null);
                    _applicationBase.EVENTS.RaiseActiveCallsChanged(eventArgs);
                    log.Debug($"Successfully initiated call to number: {number} (ID = {Convert.ToString(call.Id)})");
                }
                else
                {
                    log.Debug("Error initiating call to number: " + number);
                }

                return call?.Id ?? -1;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the engine hangup only; removal and notifications follow in OnCleared.
        /// </summary>
        private void HangupActiveCall(Call call)
        {
            if (call == null)
            {
                return;
            }
            log.Info("Hangup active call-ID: " + Convert.ToString(call.Id));
            _applicationBase.SIPInterface.Hangup(call.Id);
        }

        /// <summary>
        /// For calls the engine has already cleared: stops the busy and congestion tones and
        /// removes the call locally. Idle and ActiveCallsChanged are raised after CleanupCall has
        /// already raised its own Idle event.
        /// </summary>
        private void HangupDeadCall(Call call)
        {
            if (call == null)
            {
                return;
            }
            log.Info("Hangup dead call-ID: " + Convert.ToString(call.Id));
            _applicationBase.AudioDeviceService.PlayBusy(false);
            _applicationBase.AudioDeviceService.PlayCongestion(false);
            CleanupCall(call.Id);
            _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.Idle));
            ActiveCallsChangedEventArgs eventArgs = new ActiveCallsChangedEventArgs(_activeCalls.Count, null, new int[] { call.Id });
            _applicationBase.EVENTS.RaiseActiveCallsChanged(eventArgs);
        }

        /// <summary>
        /// Falls back to the active call when the id is not tracked.
        /// </summary>
        public void RejectCall(int pjCallId)
        {
            RejectCall(GetCall(pjCallId) ?? GetActiveCall());
        }

        private void RejectCall(Call call)
        {
            if (call == null)
            {
                return;
            }
            log.Debug("");

            log.Info("Reject call-ID: " + Convert.ToString(call.Id));
            _applicationBase.SIPInterface.Reject(call.Id);
        }

        /// <summary>
        /// In CTI mode with the GUI bit set, answering is skipped unless SettingAnswerCtiCall is
        /// true.
        /// </summary>
        private void AnswerCall(Call call)
        {
            log.Debug("");
            if (call == null)
            {
                return;
            }
            log.Debug("AnswerCallAsync: Call-ID " + Convert.ToString(call.Id));
            if (_applicationBase.IsCTI && (((_applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? 0) & s_CtiSignalGui) == s_CtiSignalGui) && !(_applicationBase.Settings.GetBoolValue(typeof(SettingAnswerCtiCall)) ?? false))
            {
                return;
            }

            log.Info("Answer call-ID: " + Convert.ToString(call.Id));
            // The headset is set connected right after the engine command, without waiting for
            // OnEstablished.
            _applicationBase.SIPInterface.Answer(call.Id);
            _applicationBase.HeadsetWrapper?.SetConnected(call.Id, call.Number, call.Name);
        }

        /// <summary>
        /// Holds every Active call other than callId. If such a call is a conference member, all
        /// Active conference members are held, including callId itself when it belongs to the
        /// conference.
        /// </summary>
        private void DisableOtherCalls(int callId)
        {
            log.Debug("Wait on lock");

            lock (s_calllistLock)
            {
                log.Debug("Lock released. Continue");
                foreach (var item in _activeCalls)
                {
                    Call call = item.Value;
                    if (call.Id != callId)
                    {
                        if (call.IsConference)
                        {
                            foreach (int cid in _conferenceCalls)
                            {
                                Call confCall = GetCall(cid);
                                if (confCall != null && confCall.CallState == CallStateType.Active)
                                {
                                    HoldCall(confCall);
                                }
                            }
                        }
                        else
                        {
                            if (call.CallState == CallStateType.Active)
                            {
                                log.Info("Hold call id: " + Convert.ToString(call.Id));
                                HoldCall(call);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two steps. The first call marks a call TransferRequestTarget, holding it if
        /// Active. A second call on that marked call with a number performs a blind transfer. -1
        /// means the call already waiting for a transfer.
        /// </summary>
        public void Transfer(int callId, string number)
        {
            log.Debug("");
            if (callId == -1)
            {
                callId = GetTransferCall()?.Id ?? -1;
            }
            Call call = GetCall(callId);
            if (call == null)
            {
                log.Error($"Call not found: {callId}");
                return;
            }
            // With exactly two tracked calls, the transfer is handled at once by BypassTransfer as
            // an attended transfer between them, and the number is ignored.
            if (BypassTransfer(callId))
            {
                return;
            }
            if (call.CallState != CallStateType.TransferRequestTarget)
            {
                if (call.CallState == CallStateType.Active)
                {
                    HoldCall(call);
                }
                call.CallState = CallStateType.TransferRequestTarget;
                _applicationBase.EVENTS.RaiseCallStateChanged(new CallStateChangedEventArgs(call, CallStateType.TransferRequestTarget));
            }
            else
            {
                // An empty number leaves the call waiting as transfer target.
                if (!string.IsNullOrEmpty(number))
                {
                    ExecuteTransfer(callId, null, number);
                }
            }
        }

        public void AttendedTransfer(int callId, int targetCallId)
        {
            Call targetCall = GetCall(targetCallId);
            if (targetCall != null)
            {
                ExecuteTransfer(callId, targetCall);
            }
        }

        /// <summary>
        /// Attended when a target call is given, blind to number otherwise. If the target is on
        /// hold the two ids swap places: call 5 with held target 7 gives AttendedTransfer(7, 5),
        /// while an active target 7 gives AttendedTransfer(5, 7).
        /// </summary>
        public void ExecuteTransfer(int callId, Call targetCall, string number = "")
        {
            if ((targetCall?.Id ?? -1) >= 0)
            {
                int toBeHeldId;
                if (targetCall.CallState == CallStateType.Hold)
                {
                    toBeHeldId = callId;
                    callId = targetCall.Id;
                }
                else
                {
                    toBeHeldId = targetCall.Id;
                }
                log.Debug("AttendedTransfer");
                _applicationBase.SIPInterface.AttendedTransfer(callId, toBeHeldId);
            }
            else
            {
                log.Debug("Transfer");
                _applicationBase.SIPInterface.Transfer(number, callId);
            }
        }

        /// <summary>
        /// Returns true when it has handled the request. Transfer has already confirmed that
        /// thisCallId is tracked, so with two calls Single finds exactly the other one. An alerting
        /// partner blocks the transfer with a warning.
        /// </summary>
        private bool BypassTransfer(int thisCallId)
        {
            log.Debug("");
            Call targetCall = null;
            if (_activeCalls.Count == 2)
            {
                targetCall = _activeCalls.Single(s => s.Key != thisCallId).Value;
                if (targetCall.CallState == CallStateType.Alerting)
                {
                    _applicationBase.EVENTS.RaiseDisplayWarning("TransferUnavailableWhileAlerting", Localization.GetString("Telephony_TransferUnavailable_AlertingLine"));
                    return true;
                }
                ExecuteTransfer(thisCallId, targetCall);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The unary ! applies to the nullable setting before ??, so recording runs when
        /// SettingDeactivateCallRecordings is false or unset and is skipped only when it is true.
        /// </summary>
        public void StartRecording(int callId = -1)
        {
            if (!_applicationBase.Settings.GetBoolValue(typeof(SettingDeactivateCallRecordings)) ?? true)
            {
                callId = callId != -1 ? callId : _activeCallId;
                Call call = GetCall(callId) ?? throw new InvalidOperationException("No active call");
                // The file name is the call's name, or its number if the name is empty, followed
                // by a timestamp and .wav, passed through SanitiseFileName.
                string filename = Utils.SanitiseFileName(((!string.IsNullOrEmpty(call.Name)) ? call.Name : call.Number) + "_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".wav");
                string path = _applicationBase.Settings.GetStringValue(typeof(SettingCallRecordingsFolder));
                path = string.IsNullOrWhiteSpace(path) ? Constants.CallRecordingsPath : path;
                // An unset folder falls back to Constants.CallRecordingsPath. If the folder cannot
                // be created, the error is logged and recording does not start.
                try { System.IO.Directory.CreateDirectory(path); } catch { log.Error("Unable accessing path for call recordings: " + path); return; }
                filename = path + "\\" + filename;
                // The start announcement is played before recording begins.
                if(_applicationBase.Settings.GetBoolValue(typeof(SettingActivateCallRecordingAnnouncement)) == true)
                {
                    _applicationBase.SIPInterface.PlayWavFile(call.Id, _applicationBase.Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementStartFile)));
                }
                _applicationBase.SIPInterface.StartRecording(call.Id, filename);
            }
        }

        public void StopRecording(int callId = -1)
        {
            // Uses the same deactivation check as StartRecording; the end announcement plays after
            // recording has stopped.
            if (!_applicationBase.Settings.GetBoolValue(typeof(SettingDeactivateCallRecordings)) ?? true)
            {
                callId = callId != -1 ? callId : _activeCallId;
                Call call = GetCall(callId) ?? throw new InvalidOperationException("No active call");
                _applicationBase.SIPInterface.StopRecording(callId);
                if (_applicationBase.Settings.GetBoolValue(typeof(SettingActivateCallRecordingAnnouncement)) == true)
                {
                    _applicationBase.SIPInterface.PlayWavFile(callId, _applicationBase.Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementEndFile)));
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when neither the given id nor the active id is tracked;
        /// ToggleRecordCall catches it.
        /// </summary>
        public bool IsRecording(int callId = -1)
        {
            callId = callId != -1 ? callId : _activeCallId;
            Call call = GetCall(callId) ?? throw new InvalidOperationException("No active call");
            return _applicationBase.SIPInterface.IsRecording(callId);
        }

        /// <summary>
        /// Returns the new recording state. If no call is found, the error is logged and false is
        /// returned.
        /// </summary>
        public bool ToggleRecordCall(int callId)
        {
            try
            {
                if (IsRecording(callId))
                {
                    StopRecording(callId);
                    return false;
                }
                else
                {
                    StartRecording(callId);
                    return true;
                }
            }
            catch (InvalidOperationException e)
            {
                log.Error("", e);
            }

            return false;
        }

        private void SetPhoneState(string number, ContactStatus.Phone state)
        {

            // In CTI mode, the user's own number going Idle ends a call kept as SimulatedCTI by
            // OnCleared.
            if (_applicationBase.IsCTI && number == Utils.GetNumberFromUsername(ApplicationBaseX.Instance().MyUsername) && state == ContactStatus.Phone.Idle)
            {
                Call call = GetActiveCall();
                if (call != null && call.CallState == CallStateType.SimulatedCTI)
                {
                    CleanupCall(call.Id);
                }
            }

            log.DebugEx(1, "SetPhoneState: " + number + ", " + Convert.ToString(state));

            // The handler runs through the queue; the queue item awaits the Task.Run, so phone
            // state updates are handled one queue item at a time.
            Enqueue(() => Task.Run(() =>
            {
                PhoneStateHandler.Instance().HandlePhoneState(number, state);
            }));
        }

        /**
         * Send dtmf from the wrappers
         **/
        public bool SendDTMF(string dtmf, int callId = -1)
        {
            // Returns true whenever an id of 0 or more is available, without checking that the
            // call is tracked.
            callId = callId != -1 ? callId : _activeCallId;
            if (callId >= 0)
            {
                _applicationBase.SIPInterface.SendDTMF(callId, dtmf);
                return true;
            }
            return false;
        }

        /*
         * Other
         */

        private Call GetCall(int callId)
        {
            // Returns null for ids not in the dictionary, including -1.
            lock (s_calllistLock)
            {
                if (_activeCalls.TryGetValue(callId, out Call value))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// The active call is whatever _activeCallId names; a stale id yields null.
        /// </summary>
        private Call GetActiveCall()
        {
            lock (s_calllistLock)
            {
                if (_activeCalls.TryGetValue(_activeCallId, out Call value))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first call in TransferRequestTarget found by dictionary enumeration.
        /// </summary>
        private Call GetTransferCall()
        {
            lock (s_calllistLock)
            {
                foreach (var entry in _activeCalls)
                {
                    if (entry.Value.CallState == CallStateType.TransferRequestTarget)
                    {
                        return entry.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// _activeCallId is written before the lock is taken. Focussed is set only when more than
        /// one call exists: with two calls, SetActiveCallId(5) marks call 5 focussed and the other
        /// not; with one call, none is focussed.
        /// </summary>
        private void SetActiveCallId(int callId)
        {
            _activeCallId = callId;
            lock (s_calllistLock)
            {
                foreach (var kvp in _activeCalls)
                {
                    if (kvp.Value.Id == callId)
                    {
                        kvp.Value.Focussed = _activeCalls.Count > 1;
                    }
                    else
                    {
                        kvp.Value.Focussed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for an empty conference set. Untracked ids are skipped.
        /// </summary>
        private bool AllConferenceCallsHold()
        {
            foreach (var id in _conferenceCalls)
            {
                Call call = GetCall(id);
                if (call != null && call.CallState != CallStateType.Hold)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Possible with at least two calls that are Active or on hold, or while a conference
        /// already runs, so that more calls can join.
        /// </summary>
        public bool IsConferencePossible()
        {
            return _activeCalls.Values.Count(item => item.CallState == CallStateType.Active || item.CallState == CallStateType.Hold) >= 2 || _conferenceCalls.Count > 0;
        }

        public bool IsConferenceActive()
        {
            return _conferenceCalls.Count > 0;
        }

        /// <summary>
        /// Each call restarts the countdown. With a delay of 3000 ms, events at 0 and 2000 ms cause
        /// one refresh at 5000 ms. An unset setting uses the default for calllistRefreshDelay.
        /// </summary>
        private void UpdateCalllists()
        {
            int delay = _applicationBase.Settings.GetIntValue(typeof(SettingCallhistoryRefreshDelay))
                ?? (int)GetDefaultValue("calllistRefreshDelay");

            if (_timer == null)
            {
                _timer = new System.Threading.Timer(ExecuteUpdateCalllists, null, delay, Timeout.Infinite);
            }
            else
            {
                _timer.Change(delay, Timeout.Infinite);
            }
        }

        private void ExecuteUpdateCalllists(object o)
        {
            // Runs as a queue item: after one second the call history load is started, and after
            // another second the voicemail load. Neither load is awaited, so the queue item ends
            // after the second delay.
            Enqueue(() => Task.Run(async () =>
            {
                await Task.Delay(1000);
                _applicationBase?.CallHistory?.LoadCallHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
                await Task.Delay(1000);
                _applicationBase?.VoicemessageHandler?.LoadVoicemessagesAsync(_applicationBase.ApplicationShutdowncancellationToken);
            }));
        }

        /// <summary>
        /// Fires once after 4.5 seconds. TryAdd keeps an existing timer for the same id, so a
        /// second activation does not reset the countdown.
        /// </summary>
        public void ActivateDeadCallSelfDestructTimer(int callId)
        {
            lock (_selfDestructTimerLock)
            {
                _ = _selfDestructTimers.TryAdd(callId, new Timer(DeadCallSelfDestruct, callId, 4500, Timeout.Infinite));
            }

        }

        private void DeadCallSelfDestruct(Object o)
        {
            // PhoneOff on a Busy or Congestion call reaches HangupDeadCall. The cleanup afterwards
            // finds nothing when PhoneOff has already removed the timer.
            int callId = (int)o;
            PhoneOff(callId);
            CleanupSelfDestructTimerForCall(callId);
        }

        /// <summary>
        /// Disposes and forgets the call's timer; an id without a timer is ignored.
        /// </summary>
        private void CleanupSelfDestructTimerForCall(int callId)
        {
            lock (_selfDestructTimerLock)
            {
                if (_selfDestructTimers.TryGetValue(callId, out Timer timer))
                {
                    timer?.Dispose();
                    _ = _selfDestructTimers.Remove(callId);
                }
            }
        }

        private void HandleDialError(string number, int errorId, bool isCTI)
        {
            string sipError = "Unknown";

            switch (errorId)
            {
                case (int)ExitCode.MediaError:
                    sipError = "MediaError";
                    break;
                case (int)ExitCode.AudioDeviceError:
                    sipError = "AudioDeviceError";
                    break;
                case (int)ExitCode.VideoDeviceError:
                    sipError = "VideoDeviceError";
                    break;
                case (int)ExitCode.SIPError:
                    sipError = "SIPError";
                    break;
                case (int)ExitCode.NATError:
                    sipError = "NATError";
                    break;
                case (int)ExitCode.NotRegisteredError:
                    sipError = "NotRegisteredError";
                    break;
            }

            log.Error("Error while dialling: " + sipError);

            // The localised prefix and the error name are joined into one message for the UI.
            _applicationBase.EVENTS.RaiseDisplayError("ErrorWhileDialling", Localization.GetString("Error_Dial") + ":     " + sipError);
        }

        private bool IsIntern(string number)
        {
            // A number counts as internal if it is no longer than the configured maximum internal
            // length or starts with "*". With a maximum of 4, "1234" is internal and "12345" is
            // not; an unset setting gives 0.
            return number.Length <= (_applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0) || number.StartsWith("*");
        }

        #region AsyncQueue<Func<Task>> implementation
        /// <summary>
        /// Each Enqueue item is invoked here and awaited before this method returns.
        /// </summary>
        protected async override Task HandleQueuedObjectAsync(Func<Task> queuedObject)
        {
            await queuedObject.Invoke();
        }
        #endregion
    }
}
