/*
 * Wraps a native SIP library loaded from SIPLib.dll. Private P/Invoke declarations expose its
 * setup, registration, call-control, recording, audio-device, conference and presence functions,
 * and each public method with a trailing underscore forwards to one of them unchanged. The
 * constructor builds one managed delegate per native notification and hands each to the library,
 * so the library can later call back into this class. Those callbacks copy native UTF-16 string
 * pointers into managed strings and pass the data on: registration results go to the login service
 * on a thread-pool task, log text goes to the SIPInterface given at construction, and everything
 * else goes synchronously to the application's event hub.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using QUAROZO.Domain.Models.Others;
using System.Threading.Tasks;
using static QUAROZO.Domain.Services.Phone.Telephony;

namespace QUAROZO.Domain.Services.Sip
{
    /// <summary>
    /// Holds two collaborators for the callbacks: the SIPInterface, which receives only log output,
    /// and the application singleton, through which every other notification is routed.
    /// </summary>
    public class SIPLib
    {
        public event CallbackDelegateOnRegistered OnRegistered;
        public event CallbackDelegateOnUnregistered OnUnregistered;
        public event CallbackDelegateOnIncoming OnIncoming;
        public event CallbackDelegateOnAlerting OnAlerting;
        public event CallbackDelegateOnCleared OnCleared;
        public event CallbackDelegateOnHold OnHold;
        public event CallbackDelegateOnRetrieve OnRetrieve;
        public event CallbackDelegateOnMWIReceived OnMWIReceived;
        public event CallbackDelegateOnEstablished OnEstablished;
        public event CallbackDelegateOnPresenceInfo OnPresenceInfo;
        public event CallbackDelegateOnUpdateCallData OnUpdateCallData;
        public event CallbackDelegateOnUpdateEarlyMedia OnUpdateEarlyMedia;
        public event CallbackDelegateOnLogging OnLogging;

        /// <summary>
        /// Every delegate handed to the native library is kept in a readonly field for the lifetime
        /// of this object. The marshaller only turns the delegate into a native function pointer;
        /// if nothing managed referenced it, the garbage collector could reclaim it and a later
        /// native callback would jump into freed code.
        /// </summary>
        private readonly CallbackDelegateOnRegistered _onRegisteredDelegate;
        private readonly CallbackDelegateOnUnregistered _onUnregisteredDelegate;
        private readonly CallbackDelegateOnIncoming _onIncomingDelegate;
        private readonly CallbackDelegateOnAlerting _onAlertingDelegate;
        private readonly CallbackDelegateOnCleared _onClearedDelegate;
        private readonly CallbackDelegateOnHold _onHoldDelegate;
        private readonly CallbackDelegateOnRetrieve _onRetrieveDelegate;
        private readonly CallbackDelegateOnMWIReceived _onMWIReceivedDelegate;
        private readonly CallbackDelegateOnEstablished _onEstablishedDelegate;
        private readonly CallbackDelegateOnPresenceInfo _onPresenceInfoDelegate;
        private readonly CallbackDelegateOnUpdateCallData _onUpdateCallDataDelegate;
        private readonly CallbackDelegateOnUpdateEarlyMedia _onUpdateEarlyMediaDelegate;
        private readonly CallbackDelegateOnLogging _onLoggingDelegate;
        private readonly SIPInterface _sipInterface;
        /// <summary>
        /// Fetched once in the constructor, so every callback routes through the same application
        /// instance.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// The return value is marshalled as a single byte (I1), so any nonzero byte from the
        /// native side becomes true.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool Init();

        /// <summary>
        /// Arguments are positional, so these 21 parameters must stay in exactly the native
        /// signature's order and types. String arguments are passed as pointers to UTF-16 (LPWStr)
        /// buffers, and the bool result is read as one byte.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool InitWithSettings(
            [MarshalAs(UnmanagedType.LPWStr)] string userAgent,
            bool useSRTP,
            int ipTranslationMode,
            [MarshalAs(UnmanagedType.LPWStr)] string stunServer,
            int logLevel,
            [MarshalAs(UnmanagedType.LPWStr)] string logFile,
            int manualSipPort,
            bool useManualSipPort,
            int manualListenerPort,
            bool useManualListenerPort,
            int timeToReRegister,
            [MarshalAs(UnmanagedType.LPWStr)] string connectionType,
            bool useSipProxy,
            [MarshalAs(UnmanagedType.LPWStr)] string sipProxyAddress,
            int sipProxyPort,
            bool useManualRtpPorts,
            int rtpPortFrom,
            int rtpPortTo,
            bool enableSipNameUtf8Encoding,
            int maxInternLength,
            [MarshalAs(UnmanagedType.LPWStr)] string audioCodecs
            );

        /// <summary>
        /// The shutdown flag is passed straight to the native library.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Exit(bool shutdown);

        /// <summary>
        /// Server, username and password are sent as wide-character strings, and the int the
        /// library returns reaches callers of Connect_ unchanged.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int Connect(
            [MarshalAs(UnmanagedType.LPWStr)] string server,
            [MarshalAs(UnmanagedType.LPWStr)] string username,
            [MarshalAs(UnmanagedType.LPWStr)] string password);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Disconnect();

        /// <summary>
        /// Returns the library's int result unchanged to Dial_; the bool is marshalled with the
        /// default rules for a bool parameter.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int Dial(
            [MarshalAs(UnmanagedType.LPWStr)] string number,
            [MarshalAs(UnmanagedType.LPWStr)] string callerId,
            [MarshalAs(UnmanagedType.LPWStr)] string ctiTarget,
            bool isCTI);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void HangupAllCalls();

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Hangup(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Reject(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Answer(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Hold(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Retrieve(int callId);

        /// <summary>
        /// The target number comes first and the call id second, which is the reverse of most other
        /// call functions here.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void Transfer(
            [MarshalAs(UnmanagedType.LPWStr)] string number,
            int callId);

        /// <summary>
        /// Takes two call ids, both passed straight through as ints.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void AttendedTransfer(int callId, int targetCallId);

        /// <summary>
        /// The DTMF string is sent as one UTF-16 buffer, so several digits can go in a single call.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SendDTMF(
            int callId,
            [MarshalAs(UnmanagedType.LPWStr)] string dtmf);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void StartRecording(
            int callId,
            [MarshalAs(UnmanagedType.LPWStr)] string filepath);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void StopRecording(int callId);

        /// <summary>
        /// The StringBuilder is marshalled as a writable UTF-16 buffer, and the capacity is passed
        /// by reference so the native side can report a different size back. A false return makes
        /// GetAudioDevices_ resize the buffer and try again.
        /// </summary>
        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetAudioDevices(
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder devices,
            ref int devicesCapacity);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsRecording(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetAudioDevices(int captureDevice, int renderDevice);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void PlayWavFile(
            int callId,
            [MarshalAs(UnmanagedType.LPWStr)] string filepath);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SubscribeNumber(
            [MarshalAs(UnmanagedType.LPWStr)] string number);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool AddToConference(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool RemoveFromConference(int callId);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void MuteCall(int callId, bool mute);

        [DllImport("SIPLib.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void SetMicrophoneGain(int callId, int percent);

        /// <summary>
        /// The native library invokes these callbacks with the StdCall convention. Strings arrive
        /// as raw IntPtr values rather than marshalled strings, so the handlers below choose when
        /// to copy them, and flags arrive as ints where zero means false.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnRegistered(int successful, int statusCode, IntPtr reason, int isReregister);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnUnregistered(int successful, int statusCode, IntPtr reason);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnIncoming(IntPtr number, IntPtr name, IntPtr redirectName, IntPtr redirectNumber, int callId, int type);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnAlerting(int callId, IntPtr number, int earlyMedia);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnCleared(int callId, int reason);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnHold(int callId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnRetrieve(int callId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnMWIReceived(int newMsgs, int oldMsgs);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnEstablished(IntPtr number, IntPtr name, int callId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnPresenceInfo(IntPtr user, int status);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnUpdateCallData(IntPtr number, IntPtr name, int callId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnUpdateEarlyMedia(int callId, int earlyMedia);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnLogging(IntPtr text, int level);

        /// <summary>
        /// These setters use the default DllImport settings. FunctionPtr marshals each delegate
        /// into a native function pointer that the library keeps and calls later.
        /// </summary>
        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnRegistered([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnRegistered callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnUnregistered([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnUnregistered callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnIncoming([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnIncoming callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnAlerting([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnAlerting callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnCleared([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnCleared callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnHold([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnHold callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnRetrieve([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnRetrieve callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnMWIReceived([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnMWIReceived callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnEstablished([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnEstablished callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnPresenceInfo([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnPresenceInfo callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnUpdateCallData([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnUpdateCallData callback);
        
        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnUpdateEarlyMedia([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnUpdateEarlyMedia callback);

        [DllImport("SIPLib.dll")]
        private static extern void SetCallbackOnLogging([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegateOnLogging callback);

        /// <summary>
        /// Fields are assigned before any callback is registered, so a notification that arrives
        /// once registration starts finds _sipInterface and _applicationBase already set.
        /// </summary>
        public SIPLib(SIPInterface sipInterface)
        {
            _sipInterface = sipInterface;
            _applicationBase = ApplicationBaseX.Instance();

            // Each method-group conversion creates a new delegate. It is stored in a field first
            // and that same instance is then registered, so the pointer the library holds stays
            // tied to a rooted object.
            _onRegisteredDelegate = OnRegistered_;
            _onUnregisteredDelegate = OnUnregistered_;
            _onIncomingDelegate = OnIncoming_;
            _onAlertingDelegate = OnAlerting_;
            _onClearedDelegate = OnCleared_;
            _onHoldDelegate = OnHold_;
            _onRetrieveDelegate = OnRetrieve_;
            _onMWIReceivedDelegate = OnMWIReceived_;
            _onEstablishedDelegate = OnEstablished_;
            _onPresenceInfoDelegate = OnPresenceInfo_;
            _onUpdateCallDataDelegate = OnUpdateCallData_;
            _onUpdateEarlyMediaDelegate = OnUpdateEarlyMedia_;
            _onLoggingDelegate = OnLogging_;
            // Registers all thirteen handlers with the library, one setter per notification kind.
            SetCallbackOnRegistered(_onRegisteredDelegate);
            SetCallbackOnUnregistered(_onUnregisteredDelegate);
            SetCallbackOnIncoming(_onIncomingDelegate);
            SetCallbackOnAlerting(_onAlertingDelegate);
            SetCallbackOnCleared(_onClearedDelegate);
            SetCallbackOnHold(_onHoldDelegate);
            SetCallbackOnRetrieve(_onRetrieveDelegate);
            SetCallbackOnMWIReceived(_onMWIReceivedDelegate);
            SetCallbackOnEstablished(_onEstablishedDelegate);
            SetCallbackOnPresenceInfo(_onPresenceInfoDelegate);
            SetCallbackOnUpdateCallData(_onUpdateCallDataDelegate);
            SetCallbackOnUpdateEarlyMedia(_onUpdateEarlyMediaDelegate);
            SetCallbackOnLogging(_onLoggingDelegate);
        }

        /// <summary>
        /// Returns the native result unchanged.
        /// </summary>
        public bool Init_()
        {
            return Init();
        }

        /// <summary>
        /// Forwards all 21 settings in the same order as the native declaration, so any parameter
        /// added here must be added in the same position there.
        /// </summary>
        public bool InitWithSettings_(string userAgent, bool useSRTP, int ipTranslationMode, string stunServer,
            int logLevel, string logFile, int manualSipPort, bool useManualSipPort, int manualListenerPort,
            bool useManualListenerPort, int timeToReRegister, string connectionType, bool useSipProxy,
            string sipProxyAddress, int sipProxyPort, bool useManualRtpPorts, int rtpPortFrom, int rtpPortTo,
            bool enableSipNameUtf8Encoding, int maxInternLength, string audioCodecs)
        {
            return InitWithSettings(userAgent, useSRTP, ipTranslationMode, stunServer, logLevel, logFile, manualSipPort,
                useManualSipPort, manualListenerPort, useManualListenerPort, timeToReRegister, connectionType,
                useSipProxy, sipProxyAddress, sipProxyPort, useManualRtpPorts, rtpPortFrom, rtpPortTo,
                enableSipNameUtf8Encoding, maxInternLength, audioCodecs);
        }

        public void Exit_(bool shutdown)
        {
            Exit(shutdown);
        }

        /// <summary>
        /// The returned int is whatever the native Connect produced.
        /// </summary>
        public int Connect_(string server, string username, string password)
        {
            return Connect(server, username, password);
        }

        public void Disconnect_()
        {
            Disconnect();
        }

        /// <summary>
        /// Passes number, caller id, CTI target and CTI flag through, and returns the native int
        /// unchanged.
        /// </summary>
        public int Dial_(string number, string callerId, string ctiTarget, bool isCTI)
        {
            return Dial(number, callerId, ctiTarget, isCTI);
        }

        public void HangupAllCalls_()
        {
            HangupAllCalls();
        }

        public void Hangup_(int callId)
        {
            Hangup(callId);
        }

        public void Reject_(int callId)
        {
            Reject(callId);
        }

        public void Answer_(int callId)
        {
            Answer(callId);
        }

        public void Hold_(int callId)
        {
            Hold(callId);
        }

        public void Retrieve_(int callId)
        {
            Retrieve(callId);
        }

        /// <summary>
        /// Keeps the native argument order: the target number first, then the call id.
        /// </summary>
        public void Transfer_(string number, int callId)
        {
            Transfer(number, callId);
        }

        public void AttendedTransfer_(int callId, int targetCallId)
        {
            AttendedTransfer(callId, targetCallId);
        }

        public void SendDTMF_(int callId, string dtmf)
        {
            SendDTMF(callId, dtmf);
        }

        public void StartRecording_(int callId, string filepath)
        {
            StartRecording(callId, filepath);
        }

        public void StopRecording_(int callId)
        {
            StopRecording(callId);
        }

        /// <summary>
        /// Starts with a 500-character buffer and calls the native function until it returns true.
        /// On a false return, capacity holds the value the native side wrote back, and the buffer
        /// is resized to it before the retry. For example, if the library needs 800 characters, the
        /// first call returns false with capacity set to 800, the buffer grows to 800, and the
        /// second call fills it and returns true. The result is the text exactly as the library
        /// wrote it.
        /// </summary>
        public string GetAudioDevices_()
        {
            var strBuff = new StringBuilder(500);
            int capacity = strBuff.Capacity;
            while (!GetAudioDevices(strBuff, ref capacity))
            {
                strBuff.Capacity = capacity;
            }
            return strBuff.ToString();
        }

        public bool IsRecording_(int callId)
        {
            return IsRecording(callId);
        }

        /// <summary>
        /// Both device values are ints forwarded as given; this class does not check them.
        /// </summary>
        public void SetAudioDevices_(int captureDevice, int renderDevice)
        {
            SetAudioDevices(captureDevice, renderDevice);
        }

        public void PlayWavFile_(int callId, string filepath)
        {
            PlayWavFile(callId, filepath);
        }

        public void SubscribeNumber_(string number)
        {
            SubscribeNumber(number);
        }

        /// <summary>
        /// Returns the library's one-byte bool result for adding the call to the conference.
        /// </summary>
        public bool AddToConference_(int callId)
        {
            return AddToConference(callId);
        }

        public bool RemoveFromConference_(int callId)
        {
            return RemoveFromConference(callId);
        }

        public void MuteCall_(int callId, bool mute)
        {
            MuteCall(callId, mute);
        }

        /// <summary>
        /// The percent value is forwarded as given, without clamping.
        /// </summary>
        public void SetMicrophoneGain_(int callId, int percent)
        {
            SetMicrophoneGain(callId, percent);
        }

        /// <summary>
        /// The reason text is copied into a managed string here, while the callback is still
        /// running. The lambda therefore captures the copy rather than the native pointer, and a
        /// zero pointer becomes null. Task.Run sends the login-service call to the thread pool, so
        /// the native thread returns at once instead of waiting for the handler. For example,
        /// successful=1 and isReregister=0 become Registered(true, statusCode, reasonText, false).
        /// </summary>
        private void OnRegistered_(int successful, int statusCode, IntPtr reason, int isReregister)
        {
            var reasonText = Marshal.PtrToStringUni(reason);
            Task.Run(() => 
            {
                _applicationBase.ConnectionManager.SipLoginService.Registered(successful != 0, statusCode, reasonText, isReregister != 0);
            });
        }

        /// <summary>
        /// Same pattern as OnRegistered_: the reason string is copied synchronously, then
        /// Unregistered runs on a pool thread with successful converted so that nonzero means true.
        /// </summary>
        private void OnUnregistered_(int successful, int statusCode, IntPtr reason)
        {
            var reasonText = Marshal.PtrToStringUni(reason);
            Task.Run(() => 
            {
                _applicationBase.ConnectionManager.SipLoginService.Unregistered(successful != 0, statusCode, reasonText);
            });
        }

        /// <summary>
        /// Runs synchronously on the thread the library calls from, so the event hub's handlers
        /// block the native side until they return. All four strings are copied before the event is
        /// raised, and a zero pointer yields null. A type of 0 maps to CallType.Intern and any
        /// other value, such as 1 or 2, maps to CallType.Extern.
        /// </summary>
        private void OnIncoming_(IntPtr number, IntPtr name, IntPtr redirectName, IntPtr redirectNumber, int callId, int type)
        {
            _applicationBase.EVENTS.RaiseOnSIPIncoming(Marshal.PtrToStringUni(number), Marshal.PtrToStringUni(name),
                Marshal.PtrToStringUni(redirectName), Marshal.PtrToStringUni(redirectNumber), callId, type == 0 ? CallType.Intern : CallType.Extern);
        }

        /// <summary>
        /// The number is copied to a managed string, and earlyMedia is reduced to a bool where any
        /// nonzero value means true.
        /// </summary>
        private void OnAlerting_(int callId, IntPtr number, int earlyMedia)
        {
            _applicationBase.EVENTS.RaiseOnSIPAlerting(callId, Marshal.PtrToStringUni(number), earlyMedia != 0);
        }

        /// <summary>
        /// The clear reason is passed on as the raw native int, with no mapping.
        /// </summary>
        private void OnCleared_(int callId, int reason)
        {
            _applicationBase.EVENTS.RaiseOnSIPCleared(callId, reason);
        }

        /// <summary>
        /// Forwards only the call id; no state is kept here.
        /// </summary>
        private void OnHold_(int callId)
        {
            _applicationBase.EVENTS.RaiseOnSIPHold(callId);
        }

        private void OnRetrieve_(int callId)
        {
            _applicationBase.EVENTS.RaiseOnSIPRetrieve(callId);
        }

        /// <summary>
        /// The new and old message counts are forwarded as the native ints, unchanged.
        /// </summary>
        private void OnMWIReceived_(int newMsgs, int oldMsgs)
        {
            _applicationBase.EVENTS.RaiseOnSIPMWIReceived(newMsgs, oldMsgs);
        }

        /// <summary>
        /// Copies number and name from the native pointers before raising the event synchronously
        /// with the call id.
        /// </summary>
        private void OnEstablished_(IntPtr number, IntPtr name, int callId)
        {
            _applicationBase.EVENTS.RaiseOnSIPEstablished(Marshal.PtrToStringUni(number), Marshal.PtrToStringUni(name), callId);
        }

        /// <summary>
        /// The user string is copied, and the status int is passed through without interpretation.
        /// </summary>
        private void OnPresenceInfo_(IntPtr user, int status)
        {
            _applicationBase.EVENTS.RaiseOnSIPPresenceInfo(Marshal.PtrToStringUni(user), status);
        }

        /// <summary>
        /// Same conversion as OnEstablished_: two UTF-16 pointers become managed strings, and the
        /// call id passes through.
        /// </summary>
        private void OnUpdateCallData_(IntPtr number, IntPtr name, int callId)
        {
            _applicationBase.EVENTS.RaiseOnSIPUpdateCallData(Marshal.PtrToStringUni(number), Marshal.PtrToStringUni(name), callId);
        }

        /// <summary>
        /// Converts the native int flag to a bool, so 0 becomes false and any other value becomes
        /// true.
        /// </summary>
        private void OnUpdateEarlyMedia_(int callId, int earlyMedia)
        {
            _applicationBase.EVENTS.RaiseOnSIPUpdateEarlyMedia(callId, earlyMedia != 0);
        }

        /// <summary>
        /// Log text is the only notification not routed through the application singleton. It goes
        /// to the SIPInterface given to the constructor, with the level passed unchanged.
        /// </summary>
        private void OnLogging_(IntPtr text, int level)
        {
            _sipInterface.OnLogging(Marshal.PtrToStringUni(text), level);
        }
    }
}
