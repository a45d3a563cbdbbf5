/*
 * Acts as a central publish-subscribe hub for the application. A producer calls a RaiseX method,
 * and every handler subscribed to event X runs synchronously on the producer's thread, in the
 * order the handlers subscribed. Each Raise method only forwards its arguments through a
 * null-conditional Invoke. Nothing is queued, stored, checked or filtered, so raising an event
 * with no subscribers does nothing. Events are instance members, so producers and consumers must
 * share the same AppEvents instance for a raise to reach a handler, and a handler that subscribes
 * after a raise never sees it. The nested delegates and EventArgs classes define the payloads:
 * some events pass this as sender, and others pass only the data.
 */
using System;
using System.Windows.Input;

using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Contacts;
using Datev.Cti.Buddylib;
using QUAROZO.Domain.Models.Datev;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Services.AutoUpdate;
using QUAROZO.Domain.Services.Phone;
using QUAROZO.Domain.Services.Rest;

namespace QUAROZO.Domain.Models.Others;

/// <summary>
/// The class holds no state beyond the delegate lists behind its events. The Raise methods marked
/// virtual can be overridden in a subclass to log, filter or redirect a notification before calling
/// the base method, or instead of calling it.
/// </summary>
public class AppEvents
{
    #region SIP

    public event OnSIPIncomingEventHandler OnSIPIncoming;
    /// <summary>
    /// Forwards the caller's values unchanged, and any string may be null or empty if the caller
    /// passes that. callId also appears in the alerting, cleared, hold, retrieve, established and
    /// early-media events, so a handler that follows one call across them has to key on it.
    /// </summary>
    public void RaiseOnSIPIncoming(string number, string name, string redirectName, string redirectNumber, int callId, QUAROZO.Domain.Services.Phone.Telephony.CallType type)
    {
        // ?.Invoke reads the event field once, so a handler removed on another thread after that
        // read can still run for this raise. If any handler throws, the exception leaves this
        // method and the handlers after it in the list do not run.
        OnSIPIncoming?.Invoke(number, name, redirectName, redirectNumber, callId, type);
    }

    public event OnSIPAlertingEventHandler OnSIPAlerting;
    /// <summary>
    /// earlyMedia is passed as given. RaiseOnSIPUpdateEarlyMedia carries the same callId and
    /// earlyMedia pair without the number.
    /// </summary>
    public void RaiseOnSIPAlerting(int callId, string number, bool earlyMedia)
    {
        OnSIPAlerting?.Invoke(callId, number, earlyMedia);
    }

    public event OnSIPClearedEventHandler OnSIPCleared;
    /// <summary>
    /// reason is an int forwarded raw, and no mapping or range check happens here.
    /// </summary>
    public void RaiseOnSIPCleared(int callId, int reason)
    {
        OnSIPCleared?.Invoke(callId, reason);
    }

    public event OnSIPHoldEventHandler OnSIPHold;
    /// <summary>
    /// Hold and retrieve carry only the callId, so a handler must keep its own record of the call
    /// to know which party it concerns.
    /// </summary>
    public void RaiseOnSIPHold(int callId)
    {
        OnSIPHold?.Invoke(callId);
    }

    public event OnSIPRetrieveEventHandler OnSIPRetrieve;
    public void RaiseOnSIPRetrieve(int callId)
    {
        OnSIPRetrieve?.Invoke(callId);
    }

    public event OnSIPMWIReceivedEventHandler OnSIPMWIReceived;
    /// <summary>
    /// Both counts are forwarded without checks, so a raise with 0 and 0 still reaches every
    /// handler.
    /// </summary>
    public void RaiseOnSIPMWIReceived(int newMsgs, int oldMsgs)
    {
        OnSIPMWIReceived?.Invoke(newMsgs, oldMsgs);
    }

    public event OnSIPEstablishedEventHandler OnSIPEstablished;
    /// <summary>
    /// This event has the same parameters as OnSIPUpdateCallData, but the two use separate delegate
    /// types. One method can subscribe to both, yet neither event can be passed where the other is
    /// expected.
    /// </summary>
    public void RaiseOnSIPEstablished(string number, string name, int callId)
    {
        OnSIPEstablished?.Invoke(number, name, callId);
    }

    public event OnSIPPresenceInfoEventHandler OnSIPPresenceInfo;
    /// <summary>
    /// status is an int passed through uninterpreted; each handler must decode it itself.
    /// </summary>
    public void RaiseOnSIPPresenceInfo(string user, int status)
    {
        OnSIPPresenceInfo?.Invoke(user, status);
    }

    public event OnSIPUpdateCallDataEventHandler OnSIPUpdateCallData;

    public void RaiseOnSIPUpdateCallData(string number, string name, int callId)
    {
        OnSIPUpdateCallData?.Invoke(number, name, callId);
    }

    public event OnSIPUpdateEarlyMediaEventHandler OnSIPUpdateEarlyMedia;

    public void RaiseOnSIPUpdateEarlyMedia(int callId, bool earlyMedia)
    {
        OnSIPUpdateEarlyMedia?.Invoke(callId, earlyMedia);
    }

    public event CallStateChangedEventHandler CallStateChanged;

    /// <summary>
    /// Unlike the other SIP events, the call and its state travel together in one args object, and
    /// no sender is passed.
    /// </summary>
    public virtual void RaiseCallStateChanged(CallStateChangedEventArgs e)
    {
        CallStateChanged?.Invoke(e);
    }

    public event KeyPressEventHandler KeyPress;

    /// <summary>
    /// KeyEventArgs comes from System.Windows.Input. Because every handler receives the same
    /// object, a Handled flag set by one handler is visible to later handlers and to the caller
    /// once this returns.
    /// </summary>
    public virtual void RaiseKeyPress(string text, KeyEventArgs e)
    {
        KeyPress?.Invoke(text, e);
    }

    /// <summary>
    /// These delegates are nested in AppEvents, so code outside the class names them as
    /// AppEvents.OnSIPIncomingEventHandler and so on.
    /// </summary>
    public delegate void OnSIPIncomingEventHandler(string number, string name, string redirectName, string redirectNumber, int callId, QUAROZO.Domain.Services.Phone.Telephony.CallType type);

    public delegate void OnSIPAlertingEventHandler(int callId, string number, bool earlyMedia);

    public delegate void OnSIPClearedEventHandler(int callId, int reason);

    public delegate void OnSIPHoldEventHandler(int callId);

    public delegate void OnSIPRetrieveEventHandler(int callId);

    public delegate void OnSIPMWIReceivedEventHandler(int newMsgs, int oldMsgs);

    public delegate void OnSIPEstablishedEventHandler(string number, string name, int callId);

    public delegate void OnSIPPresenceInfoEventHandler(string user, int status);

    public delegate void OnSIPUpdateCallDataEventHandler(string number, string name, int callId);

    public delegate void OnSIPUpdateEarlyMediaEventHandler(int callId, bool earlyMedia);

    public delegate void CallStateChangedEventHandler(CallStateChangedEventArgs e);

    public delegate void KeyPressEventHandler(string text, KeyEventArgs e);

    public event CloneUpdateEventHandler CloneUpdate;

    /// <summary>
    /// Unlike the EventHandler-based events, the sender here is whatever the caller passes, not
    /// this. userdata defaults to null when omitted, so handlers must accept a null second
    /// argument.
    /// </summary>
    public void RaiseCloneUpdate(object sender, object userdata = null)
    {
        CloneUpdate?.Invoke(sender, userdata);
    }

    public event LoginTokenUpdateEventHandler LoginTokenUpdate;

    /// <summary>
    /// Both tokens are forwarded without validation, and either may be null or empty if the caller
    /// supplies that.
    /// </summary>
    public void RaiseLoginTokenUpdate(string accessToken, string refreshToken)
    {
        LoginTokenUpdate?.Invoke(accessToken, refreshToken);
    }

    public event OpenChatEventHandler OpenChat;

    /// <summary>
    /// The sender is this AppEvents instance, not the code that asked for the chat to open.
    /// </summary>
    public virtual void RaiseOpenChat(OpenChatEventArgs e)
    {
        OpenChat?.Invoke(this, e);
    }

    public event PEPStatusChangedEventHandler PEPStatusChanged;

    /// <summary>
    /// state is a raw int, and onPhone is a separate flag rather than part of state.
    /// </summary>
    public virtual void RaisePEPStatusChanged(Jid from, string message, int state, bool onPhone)
    {
        PEPStatusChanged?.Invoke(from, message, state, onPhone);
    }

    public event PhoneStatusChangedEventHandler PhoneStatusChanged;

    /// <summary>
    /// Carries the number whose status changed. MyPhoneStatusChanged below carries only a state,
    /// with no number.
    /// </summary>
    public virtual void RaisePhoneStatusChanged(string number, ContactStatus.Phone state)
    {
        PhoneStatusChanged?.Invoke(number, state);
    }

    public event MyPhoneStatusChangedEventHandler MyPhoneStatusChanged;

    public virtual void RaiseMyPhoneStatusChanged(ContactStatus.Phone state)
    {
        MyPhoneStatusChanged?.Invoke(state);
    }

    public event MyPEPStateChangedEventHandler MyPEPStateChanged;

    /// <summary>
    /// The args come from the caller. Their From property is not filled by the constructor, so it
    /// stays null unless the caller sets it before raising.
    /// </summary>
    public virtual void RaiseMyPEPStateChanged(MyPEPStateChangedEventArgs e)
    {
        MyPEPStateChanged?.Invoke(this, e);
    }

    public event XmppPresenceNotificationEventHandler XmppPresenceNotification;

    public virtual void RaiseXmppPresenceNotification(XmppPresenceNotificationEventArgs e)
    {
        XmppPresenceNotification?.Invoke(this, e);
    }

    public event MakeCallEventHandler MakeCall;

    /// <summary>
    /// No sender is passed. DatevCallData is forwarded as given and may be null, so handlers must
    /// check it before use.
    /// </summary>
    public virtual void RaiseMakeCall(MakeCallEventArgs e)
    {
        MakeCall?.Invoke(e);
    }

    public event UpdateChatEventHandler UpdateChat;

    public virtual void RaiseUpdateChat(UpdateChatEventArgs e)
    {
        UpdateChat?.Invoke(this, e);
    }

    public event ConferenceStatusUpdateEventHandler ConferenceStatusUpdate;

    /// <summary>
    /// Carries no data, so handlers must read the current conference state from elsewhere.
    /// </summary>
    public virtual void RaiseConferenceStatusUpdate()
    {
        ConferenceStatusUpdate?.Invoke();
    }

    public event EventHandler ChatHistoryUpdate;

    /// <summary>
    /// Both sender and args come from the caller, unlike the EventHandler events below that always
    /// pass this.
    /// </summary>
    public virtual void RaiseChatHistoryUpdate(object sender, EventArgs e)
    {
        ChatHistoryUpdate?.Invoke(sender, e);
    }

    public event EventHandler CalllistUpdate;

    /// <summary>
    /// This and the following plain EventHandler events pass this as sender and carry only the
    /// EventArgs the caller supplies. Handlers learn that something changed, not what changed.
    /// </summary>
    public virtual void RaiseCalllistUpdate(EventArgs e)
    {
        CalllistUpdate?.Invoke(this, e);
    }

    public event EventHandler VoicemessagesUpdate;

    public virtual void RaiseVoicemessagesUpdate(EventArgs e)
    {
        VoicemessagesUpdate?.Invoke(this, e);
    }

    public event EventHandler RedirectionChanged;

    public virtual void RaiseRedirectionChanged(EventArgs e)
    {
        RedirectionChanged?.Invoke(this, e);
    }

    public event EventHandler ContactRepositoryChanged;

    public virtual void RaiseContactRepositoryChanged(EventArgs e)
    {
        ContactRepositoryChanged?.Invoke(this, e);
    }

    public event EventHandler ContactSourcesChanged;

    public virtual void RaiseContactSourcesChanged(EventArgs e)
    {
        ContactSourcesChanged?.Invoke(this, e);
    }

    public event ContactSourceDeletedEventHandler ContactSourceDeleted;

    /// <summary>
    /// Only the id is passed, while ContactSourceAdded passes the whole ContactSource. A handler
    /// that needs details of a removed source must have kept its own copy under that id.
    /// </summary>
    public virtual void RaiseContactSourceDeleted(string id)
    {
        ContactSourceDeleted?.Invoke(id);
    }

    public event ContactSourceAddedEventHandler ContactSourceAdded;

    public virtual void RaiseContactSourceAdded(ContactSource contactSource)
    {
        ContactSourceAdded?.Invoke(contactSource);
    }

    public event EventHandler FavoritesChanged;

    public virtual void RaiseFavoritesChanged(EventArgs e)
    {
        FavoritesChanged?.Invoke(this, e);
    }

    public event EventHandler OnSpeeddialsChanged;

    public virtual void RaiseOnSpeeddialsChanged(EventArgs e)
    {
        OnSpeeddialsChanged?.Invoke(this, e);
    }

    public event EventHandler ApplicationShutdown;

    public virtual void RaiseApplicationShutdown(EventArgs e)
    {
        // Handlers run synchronously, so this call returns only after every shutdown handler has
        // finished, and a slow handler delays the caller.
        ApplicationShutdown?.Invoke(this, e);
    }

    public event SipDisconnectedEventHandler SipDisconnected;

    public virtual void RaiseSipDisconnected(SipDisconnectedEventArgs e)
    {
        // Disconnect and connection failure each carry a reason string in their args. SipConnected
        // carries only the caller's EventArgs.
        SipDisconnected?.Invoke(this, e);
    }

    public event EventHandler SipConnected;

    public virtual void RaiseSipConnected(EventArgs e)
    {
        SipConnected?.Invoke(this, e);
    }

    public event SipConnectionFailedEventHandler SipConnectionFailed;

    public virtual void RaiseSipConnectionFailed(SipConnectionFailedEventArgs e)
    {
        SipConnectionFailed?.Invoke(this, e);
    }

    public event CalltoEventHandler Callto;

    public virtual void RaiseCallto(CalltoEventArgs e)
    {
        // Like MakeCall, no sender is passed, but only the number travels, with no caller id or
        // call data.
        Callto?.Invoke(e);
    }

    public event EventHandler SettingsLoaded;

    /// <summary>
    /// SettingsLoaded and SettingsInitialized are separate events. Nothing here enforces the order
    /// in which they are raised or that both are raised.
    /// </summary>
    public virtual void RaiseSettingsLoaded(EventArgs e)
    {
        SettingsLoaded?.Invoke(this, e);
    }

    public event EventHandler SettingsInitialized;

    public virtual void RaiseSettingsInitialized(EventArgs e)
    {
        SettingsInitialized?.Invoke(this, e);
    }

    public event SettingChangedEventHandler SettingChanged;
    /// <summary>
    /// Only the property name is passed, with no old or new value. Handlers compare the string
    /// themselves, and no check is made that the name exists.
    /// </summary>
    public void RaiseSettingChanged(string propertyName)
    {
        SettingChanged?.Invoke(propertyName);
    }

    public event LoginFailedEventHandler LoginFailed;

    /// <summary>
    /// The message and error code are stored as given, and the code is exposed as StatusCode.
    /// </summary>
    public virtual void RaiseLoginFailed(LoginFailedEventArgs e)
    {
        LoginFailed?.Invoke(this, e);
    }

    public event XmppConnectedEventHandler XmppConnected;

    /// <summary>
    /// The connected event carries the own Jid. The disconnect and failure events below carry
    /// reason text, with an int code for disconnects only.
    /// </summary>
    public void RaiseXmppConnected(Jid myJid)
    {
        XmppConnected?.Invoke(myJid);
    }

    public event XmppDisconnectedEventHandler XmppDisconnected;

    public void RaiseXmppDisconnected(string reason, int reasonCode)
    {
        XmppDisconnected?.Invoke(reason, reasonCode);
    }

    public event XmppConnectionFailedEventHandler XmppConnectionFailed;

    public void RaiseXmppConnectionFailed(string reason)
    {
        XmppConnectionFailed?.Invoke(reason);
    }

    public event MyXmppConnectionStateChangedEventHandler MyXmppConnectionStateChanged;

    public void RaiseMyXmppConnectionStateChanged(bool connected, int reasonCode)
    {
        // Reports connection state as a bool plus a reason code, separate from the three connect
        // and disconnect events above. A raiser may use either form or both.
        MyXmppConnectionStateChanged?.Invoke(connected, reasonCode);
    }

    public event XmppTextMessageEventHandler XmppTextMessage;

    public virtual void RaiseXmppTextMessage(XmppTextMessageEventArgs e)
    {
        // This and the chat-state, subscription and receipt events below pass this as sender and
        // wrap their data in a dedicated args object.
        XmppTextMessage?.Invoke(this, e);
    }

    public event XmppChatStateNotificationEventHandler XmppChatStateNotification;

    public virtual void RaiseXmppChatStateNotification(XmppChatStateNotificationEventArgs e)
    {
        XmppChatStateNotification?.Invoke(this, e);
    }

    public event XmppSubscriptionRequestEventHandler XmppSubscriptionRequest;

    public virtual void RaiseXmppSubscriptionRequest(XmppSubscriptionRequestEventArgs e)
    {
        XmppSubscriptionRequest?.Invoke(this, e);
    }

    public event XmppReadReceiptEventHandler XmppReadReceipt;

    public virtual void RaiseXmppReadReceipt(XmppReadReceiptEventArgs e)
    {
        // Read and delivery receipts share the same payload shape, a message id string, but use
        // separate args types so handlers cannot confuse them.
        XmppReadReceipt?.Invoke(this, e);
    }

    public event XmppDeliveryReceiptEventHandler XmppDeliveryReceipt;

    public virtual void RaiseXmppDeliveryReceipt(XmppDeliveryReceiptEventArgs e)
    {
        XmppDeliveryReceipt?.Invoke(this, e);
    }

    public event VolumeChangeEventHandler VolumeChange;

    public void RaiseVolumeChange(string deviceId, float volume, bool muted)
    {
        // volume is a float forwarded without any range check, and muted travels separately, so a
        // muted device may still report a non-zero volume.
        VolumeChange?.Invoke(deviceId, volume, muted);
    }

    public event AudioDeviceListChangeEventHandler AudioDeviceListChange;

    public void RaiseAudioDeviceListChange()
    {
        // Carries no data; handlers must enumerate the current devices themselves.
        AudioDeviceListChange?.Invoke();
    }

    public event AudioDefaultProfileChangeEventHandler AudioDefaultProfileChange;

    public void RaiseAudioDefaultProfileChanged(long profileId)
    {
        // profileId is forwarded as a long without checks.
        AudioDefaultProfileChange?.Invoke(profileId);
    }

    public event MissedCallsAvailableEventHandler MissedCallsAvailable;

    public virtual void RaiseMissedCallsAvailable(bool available)
    {
        // Missed calls and missed voice messages use the same bool shape but separate events, so
        // each has its own subscribers.
        MissedCallsAvailable?.Invoke(available);
    }

    public event MissedVoicemessagesAvailableEventHandler MissedVoicemessagesAvailable;

    public virtual void RaiseMissedVoicemessagesAvailable(bool available)
    {
        MissedVoicemessagesAvailable?.Invoke(available);
    }

    public event CallCenterQueueChangedEventHandler CallCenterQueueChanged;

    public void RaiseCallCenterQueueChanged(CallCenterQueue queue)
    {
        // Changed and removed queues use the same payload type. The event chosen by the raiser
        // tells handlers whether to update or drop the queue.
        CallCenterQueueChanged?.Invoke(queue);
    }

    public event CallCenterQueueRemovedEventHandler CallCenterQueueRemoved;

    public void RaiseCallCenterQueueRemoved(CallCenterQueue queue)
    {
        CallCenterQueueRemoved?.Invoke(queue);
    }

    public event UpdateAvailableEventHandler UpdateAvailable;

    public void RaiseUpdateAvailable(AutoUpdateInfo autoUpdateInfo)
    {
        // Announces the update info. The download result arrives later and separately through
        // RaiseUpdateDownloadFinished, as a file path string.
        UpdateAvailable?.Invoke(autoUpdateInfo);
    }

    public event UpdateDownloadFinishedEventHandler UpdateDownloadFinished;

    public void RaiseUpdateDownloadFinished(string filepath)
    {
        UpdateDownloadFinished?.Invoke(filepath);
    }

    public event DisplayErrorEventHandler DisplayError;

    /// <summary>
    /// Error, warning and info each take a key and a message. RemoveInfo takes only a key, so the
    /// key is the only value that links a shown message to its removal.
    /// </summary>
    public void RaiseDisplayError(string key, string message)
    {
        DisplayError?.Invoke(key, message);
    }

    public event DisplayWarningEventHandler DisplayWarning;

    public void RaiseDisplayWarning(string key, string message)
    {
        DisplayWarning?.Invoke(key, message);
    }

    public event DisplayInfoEventHandler DisplayInfo;

    public void RaiseDisplayInfo(string key, string message)
    {
        DisplayInfo?.Invoke(key, message);
    }

    public event RemoveInfoEventHandler RemoveInfo;

    public void RaiseRemoveInfo(string key)
    {
        RemoveInfo?.Invoke(key);
    }

    public event UpdateStartupInfoEventHandler UpdateStartupInfo;

    public void RaiseUpdateStartupInfo(string info)
    {
        // Startup progress text and the no-argument StartupFinished are independent events, and
        // this class does not enforce any order between them.
        UpdateStartupInfo?.Invoke(info);
    }

    public event StartupFinishedEventHandler StartupFinished;

    public void RaiseStartupFinished()
    {
        StartupFinished?.Invoke();
    }

    public event LogoLoadedEventHandler LogoLoaded;

    public void RaiseLogoLoaded(string logoTarget)
    {
        // logoTarget is forwarded as a plain string.
        LogoLoaded?.Invoke(logoTarget);
    }

    public event RequestHeadsetEventHandler RequestHeadset;

    public void RaiseRequestHeadset()
    {
        // Carries no data, so handlers act on their own state.
        RequestHeadset?.Invoke();
    }

    public event ActiveCallsChangedEventHandler ActiveCallsChanged;

    /// <summary>
    /// The sender is this, and the args carry the count together with the added and removed ids.
    /// </summary>
    public virtual void RaiseActiveCallsChanged(ActiveCallsChangedEventArgs e)
    {
        ActiveCallsChanged?.Invoke(this, e);
    }

    public event SessionChangedEventHandler SessionChanged;

    /// <summary>
    /// No sender is passed; only the reason wrapped in its args.
    /// </summary>
    public virtual void RaiseSessionChanged(SessionChangedEventArgs e)
    {
        SessionChanged?.Invoke(e);
    }

    #region EventHandler

    /// <summary>
    /// The setters are public, and every handler receives the same instance. A change made by one
    /// handler is seen by later handlers and by the raiser.
    /// </summary>
    public class CallStateChangedEventArgs : EventArgs
    {
        public CallStateChangedEventArgs(Call call, CallStateType state)
        {
            State = state;
            Call = call;
        }

        public CallStateType State { get; set; }

        public Call Call { get; set; }
    }

    /// <summary>
    /// userdata is typed as object, so handlers must cast it and handle null.
    /// </summary>
    public delegate void CloneUpdateEventHandler(object sender, object userdata);

    public delegate void LoginTokenUpdateEventHandler(string accessToken, string refreshToken);

    /// <summary>
    /// Both values are stored as given, and Message may be null or empty.
    /// </summary>
    public class OpenChatEventArgs : EventArgs
    {
        public OpenChatEventArgs(Jid otherParty, string message)
        {
            OtherParty = otherParty;
            Message = message;
        }

        public Jid OtherParty { get; set; }

        public string Message { get; set; }
    }

    public delegate void OpenChatEventHandler(object sender, OpenChatEventArgs e);

    public delegate void PEPStatusChangedEventHandler(Jid from, string message, int state, bool onPhone);

    public delegate void PhoneStatusChangedEventHandler(string number, ContactStatus.Phone state);

    public delegate void MyPhoneStatusChangedEventHandler(ContactStatus.Phone state);

    public class MyPEPStateChangedEventArgs : EventArgs
    {
        public MyPEPStateChangedEventArgs(string message, int state, PresenceStateSourceType source)
        {
            Message = message;
            State = state;
            Source = source;
        }

        /// <summary>
        /// The constructor does not assign From, so it is null until set explicitly after
        /// construction.
        /// </summary>
        public Jid From { get; set; }

        public string Message { get; set; }

        public int State { get; set; }

        public PresenceStateSourceType Source { get; set; }
    }

    public delegate void MyPEPStateChangedEventHandler(object sender, MyPEPStateChangedEventArgs e);

    public class XmppPresenceNotificationEventArgs : EventArgs
    {
        public XmppPresenceNotificationEventArgs(Jid from, string message, int state)
        {
            From = from;
            Message = message;
            State = state;
        }

        public Jid From { get; set; }

        public string Message { get; set; }

        public int State { get; set; }
    }

    public delegate void XmppPresenceNotificationEventHandler(object sender, XmppPresenceNotificationEventArgs e);

    /// <summary>
    /// The number, caller id and call data are stored unchanged, with no checks on any of them.
    /// </summary>
    public class MakeCallEventArgs : EventArgs
    {
        public MakeCallEventArgs(string number, string callerId, CallData datevCallData)
        {
            Number = number;
            CallerId = callerId;
            DatevCallData = datevCallData;
        }

        public string Number { get; set; }

        public string CallerId { get; set; }

        public CallData DatevCallData { get; set; }
    }

    public delegate void MakeCallEventHandler(MakeCallEventArgs e);

    /// <summary>
    /// There is no constructor, so Jid starts as null until an object initializer or later
    /// assignment sets it.
    /// </summary>
    public class UpdateChatEventArgs : EventArgs
    {
        /// <summary>
        /// Jid here is a plain string, unlike the Jid-typed From and OtherParty properties of the
        /// other args classes.
        /// </summary>
        public string Jid { get; set; }
    }

    public delegate void UpdateChatEventHandler(object sender, UpdateChatEventArgs e);

    public delegate void ConferenceStatusUpdateEventHandler();

    public delegate void ContactSourceDeletedEventHandler(string id);

    public delegate void ContactSourceAddedEventHandler(ContactSource contactSource);

    /// <summary>
    /// SipDisconnectedEventArgs and SipConnectionFailedEventArgs have the same shape but remain
    /// separate types for their separate events.
    /// </summary>
    public class SipDisconnectedEventArgs : EventArgs
    {
        public SipDisconnectedEventArgs(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; set; }
    }

    public delegate void SipDisconnectedEventHandler(object sender, SipDisconnectedEventArgs e);

    public class SipConnectionFailedEventArgs : EventArgs
    {
        public SipConnectionFailedEventArgs(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; set; }
    }

    public delegate void SipConnectionFailedEventHandler(object sender, SipConnectionFailedEventArgs e);

    public class CalltoEventArgs : EventArgs
    {
        public CalltoEventArgs(string number)
        {
            Number = number;
        }

        public string Number { get; set; }
    }

    public delegate void CalltoEventHandler(CalltoEventArgs e);

    public delegate void SettingChangedEventHandler(string propertyName);

    /// <summary>
    /// The constructor parameter code is stored in StatusCode.
    /// </summary>
    public class LoginFailedEventArgs : EventArgs
    {
        public LoginFailedEventArgs(string message, WebserviceCallErrorCode code)
        {
            Message = message;
            StatusCode = code;
        }

        public string Message { get; set; }

        public WebserviceCallErrorCode StatusCode { get; set; }
    }

    public delegate void LoginFailedEventHandler(object sender, LoginFailedEventArgs e);

    public delegate void XmppConnectedEventHandler(Jid myJid);

    public delegate void XmppDisconnectedEventHandler(string reason, int reasonCode);

    public delegate void XmppConnectionFailedEventHandler(string reason);

    public delegate void MyXmppConnectionStateChangedEventHandler(bool connected, int reasonCode);

    public class XmppTextMessageEventArgs : EventArgs
    {
        public XmppTextMessageEventArgs(TextMessage textMessage)
        {
            TextMessage = textMessage;
        }

        public TextMessage TextMessage { get; set; }
    }

    public delegate void XmppTextMessageEventHandler(object sender, XmppTextMessageEventArgs e);

    public class XmppChatStateNotificationEventArgs : EventArgs
    {
        public XmppChatStateNotificationEventArgs(Jid from, int state)
        {
            From = from;
            State = state;
        }

        public Jid From { get; set; }

        public int State { get; set; }
    }

    public delegate void XmppChatStateNotificationEventHandler(object sender, XmppChatStateNotificationEventArgs e);

    public class XmppSubscriptionRequestEventArgs : EventArgs
    {
        public XmppSubscriptionRequestEventArgs(SubscriptionRequestMessage subscriptionRequestMessage)
        {
            SubscriptionRequestMessage = subscriptionRequestMessage;
        }

        public SubscriptionRequestMessage SubscriptionRequestMessage { get; set; }
    }

    public delegate void XmppSubscriptionRequestEventHandler(object sender, XmppSubscriptionRequestEventArgs e);

    public class XmppReadReceiptEventArgs : EventArgs
    {
        public XmppReadReceiptEventArgs(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; set; }
    }

    public delegate void XmppReadReceiptEventHandler(object sender, XmppReadReceiptEventArgs e);

    public class XmppDeliveryReceiptEventArgs : EventArgs
    {
        public XmppDeliveryReceiptEventArgs(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; set; }
    }

    public delegate void XmppDeliveryReceiptEventHandler(object sender, XmppDeliveryReceiptEventArgs e);

    public delegate void VolumeChangeEventHandler(string deviceId, float volume, bool muted);

    public delegate void AudioDeviceListChangeEventHandler();

    public delegate void AudioDefaultProfileChangeEventHandler(long profileId);

    public delegate void MissedCallsAvailableEventHandler(bool available);

    public delegate void MissedVoicemessagesAvailableEventHandler(bool available);

    public delegate void CallCenterQueueChangedEventHandler(CallCenterQueue queue);

    public delegate void CallCenterQueueRemovedEventHandler(CallCenterQueue queue);

    public delegate void UpdateAvailableEventHandler(AutoUpdateInfo autoUpdateInfo);

    public delegate void UpdateDownloadFinishedEventHandler(string filepath);

    public delegate void DisplayErrorEventHandler(string key, string message);

    public delegate void DisplayWarningEventHandler(string key, string message);

    public delegate void DisplayInfoEventHandler(string key, string message);

    public delegate void RemoveInfoEventHandler(string key);

    public delegate void UpdateStartupInfoEventHandler(string info);

    public delegate void StartupFinishedEventHandler();

    public delegate void LogoLoadedEventHandler(string logoTarget);

    public delegate void RequestHeadsetEventHandler();

    public class ActiveCallsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Count is supplied separately and is not derived from the arrays. For example, going from
        /// calls 3 and 5 to call 5 alone could be raised as count 1, added an empty array and
        /// removed [3].
        /// </summary>
        public ActiveCallsChangedEventArgs(int count, int[] addedCallIds, int[] removedCallIds)
        {
            Count = count;
            AddedCallIds = addedCallIds;
            RemovedCallIds = removedCallIds;
        }

        public int Count { get; set; }
        /// <summary>
        /// The arrays are stored by reference, not copied, so later writes by the raiser are
        /// visible to handlers. They may be null or empty as given.
        /// </summary>
        public int[] AddedCallIds { get; set; }
        public int[] RemovedCallIds { get; set; }
    }

    public delegate void ActiveCallsChangedEventHandler(object sender, ActiveCallsChangedEventArgs e);

    public class SessionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The reason is stored as given and can be reassigned through the public setter.
        /// </summary>
        public SessionChangedEventArgs(SessionChangedReason reason)
        {
            Reason = reason;
        }

        public SessionChangedReason Reason { get; set; }
    }

    public delegate void SessionChangedEventHandler(SessionChangedEventArgs e);

    #endregion

    #endregion

    #region QuickLogin

    public event QuickLoginEventHandler QuickLogin;

    /// <summary>
    /// data is forwarded as a raw string. Parsing and validation, if any, happen in the handlers.
    /// </summary>
    public void RaiseQuickLogin(string data)
    {
        QuickLogin?.Invoke(data);
    }

    public delegate void QuickLoginEventHandler(string data);

    #endregion
}
