/*
 * Connects the managed app to a native XMPP library loaded from XMPPLib.dll. Private extern
 * declarations expose connection control, text messaging, PEP status, chat state, roster and
 * subscription calls, device and encryption calls, and a local chat and message store, and the
 * public methods with a trailing underscore forward to them. The constructor builds one delegate
 * per native callback, keeps each in a readonly field and registers it with the library. Inbound
 * callbacks turn native UTF-16 pointers into managed strings on the calling thread, then pass the
 * values to handlers reached through the shared ApplicationBaseX instance by way of Task.Run.
 * Wrappers that read text back from native code share one grow-and-retry pattern around a
 * StringBuilder and a capacity passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using PhoneNumbers;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Language;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Xmpp
{
    public class XMPPLib
    {
        #region PInvokes

        /// <summary>
        /// Public integer codes numbered 0 through 19 with no gaps or repeats. OnHealthStatus_
        /// forwards its int code unchanged, so a receiver can compare that code against these
        /// values. Keep new values distinct from the existing ones.
        /// </summary>
        public const int HEALTH_CODE_ERROR_BASE = 0;
        public const int HEALTH_CODE_XMPP_DISCONNECTED = 1;
        public const int HEALTH_CODE_XMPP_HEARTBEAT = 2;
        public const int HEALTH_CODE_CARBON_COPY = 3;
        public const int HEALTH_CODE_QUERY_MSG = 4;
        public const int HEALTH_CODE_DEVICE_LIST_NODE = 5;
        public const int HEALTH_CODE_DEVICE_LIST_CREATE = 6;
        public const int HEALTH_CODE_DEVICE_LIST_READ = 7;
        public const int HEALTH_CODE_DISCO_ERROR = 8;
        public const int HEALTH_CODE_STATUS_NODE = 9;
        public const int HEALTH_CODE_STATUS_READ = 10;
        public const int HEALTH_CODE_STATUS_CREATE = 11;
        public const int HEALTH_CODE_KEY_BUNDLE_NODE = 12;
        public const int HEALTH_CODE_KEY_BUNDLE_ITEM = 13;
        public const int HEALTH_CODE_XMPP_DISCONNECT_DONE = 14;
        public const int HEALTH_CODE_XMPP_CONNECT_DONE = 15;
        public const int HEALTH_CODE_XMPP_THREAD_FAILED = 16;
        public const int HEALTH_CODE_XMPP_AUTH_FAILED = 17;
        public const int HEALTH_CODE_KEY_BUNDLE_READ = 18;
        public const int HEALTH_CODE_SIGNED_KEY_INFO = 19;

        /// <summary>
        /// Callback delegate types are marked StdCall through UnmanagedFunctionPointer, while most
        /// exported functions are Cdecl. The native function pointer types must match each
        /// signature exactly, in parameter order and width, or the arguments are read wrongly. Here
        /// the runtime marshals myJid as LPWStr itself, so OnConnected_ receives a managed string
        /// and does no manual conversion.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnConnected([MarshalAs(UnmanagedType.LPWStr)] string myJid);

        /// <summary>
        /// reason arrives as a raw pointer and is converted inside OnDisconnected_. reasonCode is a
        /// plain 32-bit int passed through unchanged.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnDisconnected(IntPtr reason, int reasonCode);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnConnectionFailed(IntPtr reason);

        /// <summary>
        /// The bool parameters carry no MarshalAs, so they use the default four-byte Win32 BOOL
        /// layout. That differs from the one-byte I1 used on the secure and ack parameters and on
        /// the bool returns of the exports. senttime is a 64-bit long.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnTextMessage(IntPtr messageId, IntPtr otherParty, IntPtr text, IntPtr subject, long senttime, bool sibling, bool secure, bool error);

        /// <summary>
        /// Uses the same marshalling rules as the text message delegate: filesize is a 32-bit int,
        /// senttime a 64-bit long, and all strings arrive as raw pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnFileMessage(IntPtr messageId, IntPtr otherParty, IntPtr filepath, IntPtr filename, int filesize, long senttime, bool sibling, IntPtr attachmentDescriptor);

        /// <summary>
        /// state is an int whose values are defined by the native side and are forwarded as is.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnPresenceNotification(IntPtr from, IntPtr message, int state);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnChatStateNotification(IntPtr from, int state);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnSubscriptionRequest(IntPtr from, IntPtr message);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnReadReceipt(IntPtr chatName, IntPtr messageId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnDeliveryReceipt(IntPtr chatName, IntPtr messageId);

        /// <summary>
        /// Three string pointers and an int code. The code is compared against the HEALTH_CODE_
        /// constants, not the strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnHealthStatus(IntPtr reason, IntPtr error, IntPtr type, int code);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnLogging(Int32 level, IntPtr value);

        /// <summary>
        /// CharSet.Unicode and LPWStr send every string as a null-terminated UTF-16 pointer, and a
        /// null string goes as a null pointer. The library is resolved by name on the first call,
        /// so a missing XMPPLib.dll shows up as DllNotFoundException at that call, not when the
        /// class is created.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Init([MarshalAs(UnmanagedType.LPWStr)] string server, [MarshalAs(UnmanagedType.LPWStr)] string username, [MarshalAs(UnmanagedType.LPWStr)] string password, int port, [MarshalAs(UnmanagedType.LPWStr)] string deviceName, [MarshalAs(UnmanagedType.LPWStr)] string hardwareIdentifier, [MarshalAs(UnmanagedType.LPWStr)] string workingFolder, [MarshalAs(UnmanagedType.LPWStr)] string roamingFilePath);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Exit();

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Reconnect();

        /// <summary>
        /// prepareForReconnect has no MarshalAs, so it goes as a four-byte BOOL, unlike the
        /// one-byte secure and ack flags.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Disconnect(bool prepareForReconnect);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitStore([MarshalAs(UnmanagedType.LPWStr)] string username, [MarshalAs(UnmanagedType.LPWStr)] string roamingFilePath);

        /// <summary>
        /// messageIdCapacity goes by value, so unlike the other buffer functions the native side
        /// cannot report a larger size back. The wrapper makes a single attempt. The bool return is
        /// one byte, and senttime is written through the out long.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool SendTextMessage([MarshalAs(UnmanagedType.LPWStr)] string recipient, [MarshalAs(UnmanagedType.LPWStr)] string text, [MarshalAs(UnmanagedType.LPWStr)] string subject, [MarshalAs(UnmanagedType.I1)] bool secure, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder messageId, int messageIdCapacity, out long senttime);

        /// <summary>
        /// state is an int and message a UTF-16 string, with no buffer involved.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGlobalPEPStatus(int state, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// validUntil is a 64-bit long passed through unchanged from SetAutoPEPStatus_.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetAutoPEPStatus(int state, [MarshalAs(UnmanagedType.LPWStr)] string message, long validUntil);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPhonePEPStatus(int state, long validUntil);

        /// <summary>
        /// Carries two buffers, each with its own capacity by reference. A false return is what
        /// drives the retry loop in GetPEPStatus_, and the five value outputs are rewritten on
        /// every attempt.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetPEPStatus([MarshalAs(UnmanagedType.LPWStr)] string user, out int state, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder message, ref int messageCapacity, out int autoState, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder autoMessage, ref int autoMessageCapacity, out long autoStateValidUntil, out int phoneState, out long phoneStateValidUntil);

        /// <summary>
        /// Takes only an int state and no recipient.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetChatState(int state);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AckSubscriptionRequest([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.I1)] bool ack);

        /// <summary>
        /// Buffer and capacity pair used by the retry loop in ReadOwnDeviceInfo_. A true return
        /// means the buffer holds the full text.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ReadOwnDeviceInfo([MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder info, ref int infoCapacity);

        /// <summary>
        /// Same buffer contract as ReadOwnDeviceInfo, with the user passed first.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ReadDeviceInfo([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder info, ref int infoCapacity);

        /// <summary>
        /// Takes and returns a plain int, with no buffer and no retry.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int QueryMessages(int lastQueryTime);

        /// <summary>
        /// messageId comes before recipient here, the reverse of the party-then-id order the
        /// receipt callbacks deliver.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SendReadReceipt([MarshalAs(UnmanagedType.LPWStr)] string messageId, [MarshalAs(UnmanagedType.LPWStr)] string recipient);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SendDeliveryReceipt([MarshalAs(UnmanagedType.LPWStr)] string messageId, [MarshalAs(UnmanagedType.LPWStr)] string recipient);

        // OMEMO handling
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveDevice([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReKeyDevice([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RescanAndRepairEncryption();

        // store handling
        [DllImport("XMPPLib.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LoadChats([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] dataArray);

        /// <summary>
        /// A false return together with the updated capacity drives the retry loop in LoadChat_.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoadChat([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder messageData, ref int messageDataCapacity);

        /// <summary>
        /// StoreChat and UpdateMessage share the same two-string signature, so argument order alone
        /// does not tell the two calls apart.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void StoreChat([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] string value);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UpdateMessage([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] string value);

        /// <summary>
        /// Deletes by chat name and message id. Nothing is returned, so the outcome cannot be
        /// checked here.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteMessage([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] string messageId);

        // internal handling
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool HasCryptoContext([MarshalAs(UnmanagedType.LPWStr)] string user);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveCryptoContext();

        // roster handling
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SubscribeToRoster([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnsubscribeFromRoster([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string message);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddToRoster([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveFromRoster([MarshalAs(UnmanagedType.LPWStr)] string user);

        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CancelSubscription([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Same buffer and capacity contract as the other read functions, keyed by user.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetRosterItem([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder data, ref int dataCapacity);

        /// <summary>
        /// Same buffer contract with no key, returning the whole list as one string.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetRosterList([MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder data, ref int dataCapacity);

        /// <summary>
        /// Takes chat name, message id and message text in that order, matching the key pair
        /// LoadMessage reads back.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void StoreMessage([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] string messageId, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Read side of StoreMessage, keyed by the same chat name and message id, with the usual
        /// buffer contract.
        /// </summary>
        [DllImport("XMPPLib.dll", SetLastError = false, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoadMessage([MarshalAs(UnmanagedType.LPWStr)] string chatName, [MarshalAs(UnmanagedType.LPWStr)] string messageId, [MarshalAs(UnmanagedType.LPWStr)] ref StringBuilder messageData, ref int messageDataCapacity);

        // callbacks
        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnConnected([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnConnected callback);

        /// <summary>
        /// The SetCallback imports give no CallingConvention or CharSet, so they use the platform
        /// default (Winapi) rather than Cdecl. Their only argument is a function pointer built from
        /// the delegate.
        /// </summary>
        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnDisconnected([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnDisconnected callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnConnectionFailed([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnConnectionFailed callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnTextMessage([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnTextMessage callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnFileMessage([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnFileMessage callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnPresenceNotification([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnPresenceNotification callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnChatStateNotification([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnChatStateNotification callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnSubscriptionRequest([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnSubscriptionRequest callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnReadReceipt([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnReadReceipt callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnDeliveryReceipt([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnDeliveryReceipt callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnHealthStatus([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnHealthStatus callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnLogging([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnLogging callback);

        #endregion PInvokes

        /// <summary>
        /// Native code keeps only a raw function pointer, which does not stop the garbage collector
        /// from freeing a delegate. These fields hold each registered delegate for as long as the
        /// instance lives. Dropping a field would let the delegate be collected while the library
        /// can still call it.
        /// </summary>
        private readonly CallbackDelegateOnConnected _onConnectedDelegate;
        private readonly CallbackDelegateOnDisconnected _onDisconnectedDelegate;
        private readonly CallbackDelegateOnConnectionFailed _onConnectionFailedDelegate;
        private readonly CallbackDelegateOnTextMessage _onTextMessageDelegate;
        private readonly CallbackDelegateOnFileMessage _onFileMessageDelegate;
        private readonly CallbackDelegateOnPresenceNotification _onPresenceNotificationDelegate;
        private readonly CallbackDelegateOnChatStateNotification _onChatStateNotificationDelegate;
        private readonly CallbackDelegateOnSubscriptionRequest _onSubscriptionRequestDelegate;
        private readonly CallbackDelegateOnReadReceipt _onReadReceiptDelegate;
        private readonly CallbackDelegateOnDeliveryReceipt _onDeliveryReceiptDelegate;
        private readonly CallbackDelegateOnHealthStatus _onHealthStatusDelegate;
        private readonly CallbackDelegateOnLogging _onLoggingDelegate;
        private readonly XMPPInterface _xmppInterface;
        /// <summary>
        /// Resolved once in the constructor. Each callback task reads ConnectionManager or
        /// XMPPHandler through it at run time, so a handler set or replaced later is still reached,
        /// and a null handler is skipped by the ?. operator.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Each delegate is built from an instance method and stored before it is registered.
        /// Callbacks can reach this object as soon as the matching SetCallback call returns.
        /// </summary>
        public XMPPLib(XMPPInterface xmppInterface)
        {
            _xmppInterface = xmppInterface;
            _applicationBase = ApplicationBaseX.Instance();
            _onConnectedDelegate = OnConnected_;
            _onDisconnectedDelegate = OnDisconnected_;
            _onConnectionFailedDelegate = OnConnectionFailed_;
            _onTextMessageDelegate = OnTextMessage_;
            _onFileMessageDelegate = OnFileMessage_;
            _onPresenceNotificationDelegate = OnPresenceNotification_;
            _onChatStateNotificationDelegate = OnChatStateNotification_;
            _onSubscriptionRequestDelegate = OnSubscriptionRequest_;
            _onReadReceiptDelegate = OnReadReceipt_;
            _onDeliveryReceiptDelegate = OnDeliveryReceipt_;
            _onHealthStatusDelegate = OnHealthStatus_;
            _onLoggingDelegate = OnLogging_;
            // Passes the stored field, not a new method group conversion. A delegate created
            // inline would have no managed reference left once SetCallback returns.
            SetCallbackOnConnected(_onConnectedDelegate);
            SetCallbackOnDisconnected(_onDisconnectedDelegate);
            SetCallbackOnConnectionFailed(_onConnectionFailedDelegate);
            SetCallbackOnTextMessage(_onTextMessageDelegate);
            SetCallbackOnFileMessage(_onFileMessageDelegate);
            SetCallbackOnPresenceNotification(_onPresenceNotificationDelegate);
            SetCallbackOnChatStateNotification(_onChatStateNotificationDelegate);
            SetCallbackOnSubscriptionRequest(_onSubscriptionRequestDelegate);
            SetCallbackOnReadReceipt(_onReadReceiptDelegate);
            SetCallbackOnDeliveryReceipt(_onDeliveryReceiptDelegate);
            SetCallbackOnHealthStatus(_onHealthStatusDelegate);
            SetCallbackOnLogging(_onLoggingDelegate);
        }

        #region PInvokes

        /// <summary>
        /// Forwards all eight arguments in the same order. Port is an int, and every string is
        /// marshalled as UTF-16.
        /// </summary>
        public void Init_(string server, string username, string password, int port, string deviceName, string hardwareIdentifier, string workingFolder, string roamingFilePath)
        {
            Init(server, username, password, port, deviceName, hardwareIdentifier, workingFolder, roamingFilePath);
        }

        public void Exit_()
        {
            Exit();
        }

        public void Reconnect_()
        {
            Reconnect();
        }

        /// <summary>
        /// Forwards the flag unchanged. The call returns nothing, so its effect is only visible
        /// through later callbacks or calls.
        /// </summary>
        public void Disconnect_(bool prepareForReconnect)
        {
            Disconnect(prepareForReconnect);
        }

        /// <summary>
        /// Forwards the same username and roaming file path pair that Init_ also takes, but to the
        /// store setup call.
        /// </summary>
        public void InitStore_(string username, string roamingFilePath)
        {
            InitStore(username, roamingFilePath);
        }

        /// <summary>
        /// Reserves 100 characters for the message id and sends that capacity once, with no retry.
        /// On success the id is read from the builder, and the Unix-seconds time goes through
        /// Converter.UnixTimeSecondsUtcToLocalTime. On failure messageId is empty and senttime is
        /// simply the current local time, so callers must test the return value, not the time.
        /// </summary>
        public bool SendTextMessage_(string recipient, string text, string subject, bool secure, out string messageId, out DateTime senttime)
        {
            StringBuilder messageIdBuilder = new StringBuilder(100);
            int messageIdCapacity = messageIdBuilder.Capacity;
            long senttime_;
            if (SendTextMessage(recipient, text, subject, secure, ref messageIdBuilder, messageIdCapacity, out senttime_))
            {
                messageId = messageIdBuilder.ToString();
                senttime = Converter.UnixTimeSecondsUtcToLocalTime(senttime_);
                return true;
            }
            // Out parameters must be assigned on every path. These values only fill the failure
            // branch and carry no data from native code.
            messageId = String.Empty;
            senttime = System.DateTime.Now;
            return false;
        }

        public void SetGlobalPEPStatus_(int state, string message)
        {
            SetGlobalPEPStatus(state, message);
        }

        public void SetAutoPEPStatus_(int state, string message, long validUntil)
        {
            SetAutoPEPStatus(state, message, validUntil);
        }

        public void SetPhonePEPStatus_(int state, long validUntil)
        {
            SetPhonePEPStatus(state, validUntil);
        }

        /// <summary>
        /// Both buffers start at 100 characters, and the loop ends only once the native call
        /// returns true. After a false result each builder's Capacity becomes whatever the native
        /// side left in its capacity variable. For example, if messageCapacity comes back as 250
        /// and autoMessageCapacity as 100, only the first buffer grows before the retry. All
        /// outputs come from the final, successful call.
        /// </summary>
        public void GetPEPStatus_(string user, out int state, out string message, out int autoState, out string autoMessage, out long autoStateValidUntil, out int phoneState, out long phoneStateValidUntil)
        {
            StringBuilder messageBuilder = new StringBuilder(100);
            StringBuilder autoMessageBuilder = new StringBuilder(100);
            int messageCapacity = messageBuilder.Capacity;
            int autoMessageCapacity = autoMessageBuilder.Capacity;
            while (!GetPEPStatus(user, out state, ref messageBuilder, ref messageCapacity, out autoState, ref autoMessageBuilder, ref autoMessageCapacity, out autoStateValidUntil, out phoneState, out phoneStateValidUntil))
            {
                messageBuilder.Capacity = messageCapacity;
                autoMessageBuilder.Capacity = autoMessageCapacity;
            }
            message = messageBuilder.ToString();
            autoMessage = autoMessageBuilder.ToString();
        }

        public void SetChatState_(int state)
        {
            SetChatState(state);
        }

        public void AckSubscriptionRequest_(string user, bool ack)
        {
            AckSubscriptionRequest(user, ack);
        }

        /// <summary>
        /// Starts with 500 characters and grows the builder to the capacity the native side reports
        /// after each false result, looping until it returns true. For example, a report of 1200
        /// raises Capacity from 500 to 1200 before the next attempt.
        /// </summary>
        public void ReadOwnDeviceInfo_(out string info)
        {
            StringBuilder infoBuilder = new StringBuilder(500);
            int infoCapacity = infoBuilder.Capacity;
            while (!ReadOwnDeviceInfo(ref infoBuilder, ref infoCapacity))
            {
                infoBuilder.Capacity = infoCapacity;
            }
            info = infoBuilder.ToString();
        }

        /// <summary>
        /// Same grow-and-retry loop as ReadOwnDeviceInfo_, with the user passed on every attempt.
        /// </summary>
        public void ReadDeviceInfo_(string user, out string info)
        {
            StringBuilder infoBuilder = new StringBuilder(500);
            int infoCapacity = infoBuilder.Capacity;
            while (!ReadDeviceInfo(user, ref infoBuilder, ref infoCapacity))
            {
                infoBuilder.Capacity = infoCapacity;
            }
            info = infoBuilder.ToString();
        }

        /// <summary>
        /// The native int return becomes newQueryTime. No buffer or retry is involved.
        /// </summary>
        public void QueryMessages_(int lastQueryTime, out int newQueryTime)
        {
            newQueryTime = QueryMessages(lastQueryTime);
        }

        /// <summary>
        /// The argument order is messageId then recipient, while OnReadReceipt_ delivers the party
        /// first. Swapping them compiles but sends the wrong values.
        /// </summary>
        public void SendReadReceipt_(string messageId, string recipient)
        {
            SendReadReceipt(messageId, recipient);
        }

        public void SendDeliveryReceipt_(string messageId, string recipient)
        {
            SendDeliveryReceipt(messageId, recipient);
        }

        public void RemoveDevice_(string deviceId)
        {
            RemoveDevice(deviceId);
        }

        /// <summary>
        /// Forwards user and deviceId in that order, while RemoveDevice_ takes only a device id.
        /// </summary>
        public void ReKeyDevice_(string user, string deviceId)
        {
            ReKeyDevice(user, deviceId);
        }

        public void RescanAndRepairEncryption_()
        {
            RescanAndRepairEncryption();
        }

        /// <summary>
        /// The native side fills a SafeArray of BSTRs, which the runtime turns into string[]. That
        /// import uses StdCall and no CharSet, since BSTRs are UTF-16 regardless. A null array
        /// yields an empty list, so callers never get null. Otherwise the elements are copied in
        /// their original order.
        /// </summary>
        public List<string> LoadChats_()
        {
            List<string> result = new List<string>();
            string[] dataArray;
            LoadChats(out dataArray);
            if (dataArray != null)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    result.Add(dataArray[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts at 500 characters and retries with the reported capacity until LoadChat returns
        /// true, then returns the buffer contents as one string.
        /// </summary>
        public void LoadChat_(string chatName, out string data)
        {
            StringBuilder dataBuilder = new StringBuilder(500);
            int dataCapacity = dataBuilder.Capacity;
            while (!LoadChat(chatName, ref dataBuilder, ref dataCapacity))
            {
                dataBuilder.Capacity = dataCapacity;
            }
            data = dataBuilder.ToString();
        }

        /// <summary>
        /// StoreChat_ and UpdateMessage_ take the same two strings. Callers choose the operation by
        /// method, not by argument shape.
        /// </summary>
        public void StoreChat_(string chatName, string value)
        {
            StoreChat(chatName, value);
        }

        public void UpdateMessage_(string chatName, string value)
        {
            UpdateMessage(chatName, value);
        }

        public void DeleteMessage_(string chatName, string messageId)
        {
            DeleteMessage(chatName, messageId);
        }

        /// <summary>
        /// Turns the one-byte bool return into an out parameter, so the result is always assigned.
        /// </summary>
        public void HasCryptoContext_(string user, out bool value)
        {
            value = HasCryptoContext(user);
        }

        /// <summary>
        /// Takes no user, unlike HasCryptoContext_, so it cannot be aimed at a single contact from
        /// here.
        /// </summary>
        public void RemoveCryptoContext_()
        {
            RemoveCryptoContext();
        }

        /// <summary>
        /// SubscribeToRoster_ and AddToRoster_ both send user then name, while the unsubscribe and
        /// cancel calls send user then message.
        /// </summary>
        public void SubscribeToRoster_(string user, string name)
        {
            SubscribeToRoster(user, name);
        }

        public void UnsubscribeFromRoster_(string user, string message)
        {
            UnsubscribeFromRoster(user, message);
        }

        public void AddToRoster_(string user, string name)
        {
            AddToRoster(user, name);
        }

        public void RemoveFromRoster_(string user)
        {
            RemoveFromRoster(user);
        }

        public void CancelSubscription_(string user, string message)
        {
            CancelSubscription(user, message);
        }

        /// <summary>
        /// Same 500-character grow-and-retry loop, keyed by user.
        /// </summary>
        public void GetRosterItem_(string user, out string data)
        {
            StringBuilder dataBuilder = new StringBuilder(500);
            int dataCapacity = dataBuilder.Capacity;
            while (!GetRosterItem(user, ref dataBuilder, ref dataCapacity))
            {
                dataBuilder.Capacity = dataCapacity;
            }
            data = dataBuilder.ToString();
        }

        /// <summary>
        /// Same grow-and-retry loop with no key. The whole list comes back as a single string for
        /// the caller to parse.
        /// </summary>
        public void GetRosterList_(out string data)
        {
            StringBuilder dataBuilder = new StringBuilder(500);
            int dataCapacity = dataBuilder.Capacity;
            while (!GetRosterList(ref dataBuilder, ref dataCapacity))
            {
                dataBuilder.Capacity = dataCapacity;
            }
            data = dataBuilder.ToString();
        }

        public void StoreMessage_(string chatName, string messageId, string message)
        {
            StoreMessage(chatName, messageId, message);
        }

        /// <summary>
        /// Reads back what StoreMessage_ wrote under the same chat name and message id, using the
        /// 500-character grow-and-retry loop.
        /// </summary>
        public void LoadMessage_(string chatName, string messageId, out string data)
        {
            StringBuilder dataBuilder = new StringBuilder(500);
            int dataCapacity = dataBuilder.Capacity;
            while (!LoadMessage(chatName, messageId, ref dataBuilder, ref dataCapacity))
            {
                dataBuilder.Capacity = dataCapacity;
            }
            data = dataBuilder.ToString();
        }

        #endregion PInvokes

        #region Interop Events

        public event CallbackDelegateOnConnected OnConnected;
        public event CallbackDelegateOnDisconnected OnDisconnected;
        public event CallbackDelegateOnConnectionFailed OnConnectionFailed;
        public event CallbackDelegateOnTextMessage OnTextMessage;
        public event CallbackDelegateOnFileMessage OnFileMessage;
        public event CallbackDelegateOnPresenceNotification OnPresenceNotification;
        public event CallbackDelegateOnChatStateNotification OnChatStateNotification;
        public event CallbackDelegateOnSubscriptionRequest OnSubscriptionRequest;
        public event CallbackDelegateOnReadReceipt OnReadReceipt;
        public event CallbackDelegateOnDeliveryReceipt OnDeliveryReceipt;
        public event CallbackDelegateOnHealthStatus OnHealthStatus;
        public event CallbackDelegateOnLogging OnLogging;

        /// <summary>
        /// Task.Run lets the native thread return at once and runs the login service call on the
        /// thread pool. Only XmppLoginService is null-checked, so ConnectionManager must be set
        /// when the task runs. The task is discarded, so an exception inside it is never observed
        /// here.
        /// </summary>
        private void OnConnected_(string myJid)
        {
           _ = Task.Run(() => { _applicationBase.ConnectionManager.XmppLoginService?.Connected(myJid); });
        }

        /// <summary>
        /// The pointer is copied into a managed string before Task.Run, so the task never reads
        /// native memory after the callback returns. A zero pointer gives a null string, and
        /// reasonCode is captured by value.
        /// </summary>
        private void OnDisconnected_(IntPtr reason, int reasonCode)
        {
            string reason_ = Marshal.PtrToStringUni(reason);
            _ = Task.Run(() => { _applicationBase.ConnectionManager.XmppLoginService?.Disconnected(reason_, reasonCode); });
        }

        /// <summary>
        /// Same copy-then-dispatch order as OnDisconnected_, with only the reason string passed on.
        /// </summary>
        private void OnConnectionFailed_(IntPtr reason)
        {
            string reason_ = Marshal.PtrToStringUni(reason);
            _ = Task.Run(() => { _applicationBase.ConnectionManager.XmppLoginService?.ConnectionFailed(reason_); });
        }

        /// <summary>
        /// All four pointers are copied before the hand-off, and the value arguments are captured
        /// as they are. senttime reaches the handler as the raw long, unlike SendTextMessage_,
        /// which converts it to local time. Separate messages may run concurrently, so their
        /// handler calls are not ordered.
        /// </summary>
        private void OnTextMessage_(IntPtr messageId, IntPtr otherParty, IntPtr text, IntPtr subject, long senttime, bool sibling, bool secure, bool error)
        {
            string messageId_ = Marshal.PtrToStringUni(messageId);
            string otherParty_ = Marshal.PtrToStringUni(otherParty);
            string text_ = Marshal.PtrToStringUni(text);
            string subject_ = Marshal.PtrToStringUni(subject);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnTextMessage(messageId_, otherParty_, text_, subject_, senttime, sibling, secure, error); });
        }

        private void OnFileMessage_(IntPtr messageId, IntPtr otherParty, IntPtr filepath, IntPtr filename, int filesize, long senttime, bool sibling, IntPtr attachmentDescriptor)
        {
        }

        /// <summary>
        /// Copies sender and message text, then forwards them with the int state unchanged to the
        /// presence handler.
        /// </summary>
        private void OnPresenceNotification_(IntPtr from, IntPtr message, int state)
        {
            string from_ = Marshal.PtrToStringUni(from);
            string message_ = Marshal.PtrToStringUni(message);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnPresenceNotification(from_, message_, state); });
        }

        /// <summary>
        /// Only the sender needs copying, and the int state is passed as is.
        /// </summary>
        private void OnChatStateNotification_(IntPtr from, int state)
        {
            string from_ = Marshal.PtrToStringUni(from);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnChatStateNotification(from_, state); });
        }

        /// <summary>
        /// Copies both strings before dispatch, and the handler gets them in the same
        /// from-then-message order.
        /// </summary>
        private void OnSubscriptionRequest_(IntPtr from, IntPtr message)
        {
            string from_ = Marshal.PtrToStringUni(from);
            string message_ = Marshal.PtrToStringUni(message);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnSubscriptionRequest(from_, message_); });
        }

        /// <summary>
        /// The first pointer goes to the handler first, matching the first parameter of the native
        /// callback type.
        /// </summary>
        private void OnReadReceipt_(IntPtr otherParty, IntPtr messageId)
        {
            string otherParty_ = Marshal.PtrToStringUni(otherParty);
            string messageId_ = Marshal.PtrToStringUni(messageId);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnReadReceipt(otherParty_, messageId_); });
        }

        /// <summary>
        /// Same order and handling as OnReadReceipt_, aimed at the delivery handler instead.
        /// </summary>
        private void OnDeliveryReceipt_(IntPtr otherParty, IntPtr messageId)
        {
            string otherParty_ = Marshal.PtrToStringUni(otherParty);
            string messageId_ = Marshal.PtrToStringUni(messageId);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnDeliveryReceipt(otherParty_, messageId_); });
        }

        /// <summary>
        /// Copies the reason, error and type strings. The int code is forwarded unchanged, so it
        /// can be compared against the HEALTH_CODE_ constants.
        /// </summary>
        private void OnHealthStatus_(IntPtr reason, IntPtr error, IntPtr type, int code)
        {
            string reason_ = Marshal.PtrToStringUni(reason);
            string error_ = Marshal.PtrToStringUni(error);
            string type_ = Marshal.PtrToStringUni(type);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnHealthStatus(reason_, error_, type_, code); });
        }

        /// <summary>
        /// Each log line starts its own task, so lines handed over in quick succession may reach
        /// OnLogging in a different order than the native side produced them.
        /// </summary>
        private void OnLogging_(Int32 level, IntPtr value)
        {
            string value_ = Marshal.PtrToStringUni(value);
            _ = Task.Run(() => { _applicationBase.XMPPHandler?.OnLogging(level, value_); });
        }

        #endregion Interop Events
    }
}
