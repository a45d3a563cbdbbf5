using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Audio;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Services.Sip
{
    /// <summary>
    ///     SIPInterface class. Contains the SIP commands available in the SIP.dll.
    /// </summary>
    public class SIPInterface
    {
        #region Enums

        public enum SipConnectReturnCode
        {
            /// <summary>
            ///     Successfully registered using TCP or UDP.
            /// </summary>
            REGISTER_Success = 0,

            /// <summary>
            ///     Successfully registered using TCP, but not UDP.
            ///     The connection type of the SIPCaller has been switched to TCP automatically.
            /// </summary>
            REGISTER_SuccessTcpInsteadOfUdp = 1,

            /// <summary>
            ///     Successfully registered using UDP, but not TCP.
            ///     The connection type of the SIPCaller has been switched to UDP automatically.
            /// </summary>
            REGISTER_SuccessUdpInsteadOfTcp = 2,

            /// <summary>
            ///     Failed to register. The username/password was missing.
            /// </summary>
            REGISTER_MissingCredentials = 3,

            /// <summary>
            ///     Failed to register using neither TCP nor UDP.
            /// </summary>
            REGISTER_Failed = 4
        }
        #endregion

        #region Vars

        private readonly ApplicationBaseX _applicationBase;
        private readonly SIPLib _sipLib;
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The semaphore is static, so every SIPInterface instance shares one lock on the library.
        /// It is not reentrant: a thread that already holds it through LockSIPInterface and then
        /// calls any locking method below blocks itself permanently.
        /// </summary>
        private static System.Threading.SemaphoreSlim s_mutex = new System.Threading.SemaphoreSlim(1, 1);

        #endregion

        #region Constructor

        public SIPInterface()
        {
            _applicationBase = ApplicationBaseX.Instance();
            // The library receives this instance so it can call back into it, for example
            // OnLogging. The settings source is fetched before this, from the shared
            // ApplicationBaseX instance.
            _sipLib = new SIPLib(this);
        }
        #endregion

        #region Access SIP Interface

        /// <summary>
        ///    Locks the SIP interface for the current thread.
        /// </summary>
        public void LockSIPInterface()
        {
            // Each call must be paired with exactly one UnlockSIPInterface. An extra Release
            // pushes the count past its maximum of 1 and throws SemaphoreFullException.
            s_mutex.Wait();
        }

        /// <summary>
        ///   Unlocks the SIP interface for the current thread.
        /// </summary>
        public void UnlockSIPInterface()
        {
            s_mutex.Release();
        }
        #endregion

        #region SIP Methods

        /// <summary>
        ///     Initializes the DLL.
        /// </summary>
        public void Init()
        {
            // Init, InitWithSettings and Exit are marshalled synchronously onto the UI dispatcher
            // thread. They do not take the semaphore, so they are not serialized against the other
            // calls by it. Calling them from a thread that is blocking the dispatcher deadlocks.
            Application.Current.Dispatcher.Invoke(() =>  _sipLib.Init_());
        }

        /// <summary>
        ///     InitWithSettings method. Passes the settings used by the SIP client to the DLL.
        /// </summary>
        public void InitWithSettings()
        {
            // Each unset setting falls back to the literal after ??. For example, the log level
            // falls back to 5, re-registration to 900 and the maximum internal number length to 3;
            // ports fall back to 0 and flags to false. String settings are passed through even
            // when they are null.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _sipLib.InitWithSettings_(
                    Utils.WhitelabelProductname + "/" + Utils.Version,
                    _applicationBase.Settings.GetBoolValue(typeof(SettingEnableSRTP)) ?? false,
                    _applicationBase.Settings.GetIntValue(typeof(SettingIpTranslationMode)) ?? 0,
                    _applicationBase.Settings.GetStringValue(typeof(SettingStunServer)),
                    _applicationBase.Settings.GetIntValue(typeof(SettingSipLoglevel)) ?? 5,
                    Constants.AppDataLocalPath + "SIP.log",
                    _applicationBase.Settings.GetIntValue(typeof(SettingManualSipPort)) ?? 0,
                    _applicationBase.Settings.GetBoolValue(typeof(SettingUseManualSipPort)) ?? false,
                    _applicationBase.Settings.GetIntValue(typeof(SettingManualListenerPort)) ?? 0,
                    _applicationBase.Settings.GetBoolValue(typeof(SettingUseManualListenerPort)) ?? false,
                    _applicationBase.Settings.GetIntValue(typeof(SettingTimeToReRegister)) ?? 900,
                    _applicationBase.Settings.GetStringValue(typeof(SettingConnectionType)),
                    _applicationBase.Settings.GetBoolValue(typeof(SettingUseSipProxy)) ?? false,
                    _applicationBase.Settings.GetStringValue(typeof(SettingSipProxyAddress)),
                    _applicationBase.Settings.GetIntValue(typeof(SettingSipProxyPort)) ?? 0,
                    _applicationBase.Settings.GetBoolValue(typeof(SettingUseManualRtpPorts)) ?? false,
                    _applicationBase.Settings.GetIntValue(typeof(SettingRtpPortFrom)) ?? 0,
                    _applicationBase.Settings.GetIntValue(typeof(SettingRtpPortTo)) ?? 0,
                    _applicationBase.Settings.GetBoolValue(typeof(SettingEnableSipNameUTF8Decoding)) ?? false,
                    _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 3,
                    _applicationBase.Settings.GetStringValue(typeof(SettingAudioCodecs))
                    );
            });
        }

        /// <summary>
        ///     Exits the SIP .dll.
        /// </summary>
        public void Exit(bool shutdown = false)
        {
            Application.Current.Dispatcher.Invoke(() => _sipLib.Exit_(shutdown));
        }

        /// <summary>
        ///     Connects to the SIP server.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public SipConnectReturnCode Connect(string server, string username, string password)
        {
            // Connect and Disconnect run on the caller's thread without the semaphore or the
            // dispatcher. The library's integer result is cast straight to the enum, so a value
            // outside 0 to 4 arrives as an unnamed enum value.
            return (SipConnectReturnCode)_sipLib.Connect_(server, username, password);
        }

        /// <summary>
        ///     Disconnects the SIP client from the SIP server.
        ///     All calls will be disconnected.
        /// </summary>
        public void Disconnect()
        {
            _sipLib.Disconnect_();
        }

        /// <summary>
        ///     Dials a number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="callerId"></param>
        /// <param name="ctiTarget"></param>
        /// <param name="isCTI"></param>
        /// <returns>On success, the id of the call is returned. On failure, -1 is returned.</returns>
        public int Dial(string number, string callerId, string ctiTarget, bool isCTI)
        {
            // The try/finally releases the lock even if the library throws, while the call id is
            // still returned from inside the try.
            s_mutex.Wait();
            try
            {
                return _sipLib.Dial_(number, callerId, ctiTarget, isCTI);
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        ///     Hangs up all calls.
        /// </summary>
        public void HangupAllCalls()
        {
            // Unlike Dial and the conference methods, the release here is not in a finally block.
            // If the library call throws, the semaphore stays taken and every later locking call
            // blocks. The same pattern repeats in the wrappers below that call Wait and Release
            // directly.
            s_mutex.Wait();
            _sipLib.HangupAllCalls_();
            s_mutex.Release();
        }

        /// <summary>
        ///     Hangs up the call.
        /// </summary>
        /// <param name="callId"></param>
        public void Hangup(int callId)
        {
            s_mutex.Wait();
            _sipLib.Hangup_(callId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Answers an incoming call.
        /// </summary>
        /// <param name="callId"></param>
        public void Answer(int callId)
        {
            s_mutex.Wait();
            _sipLib.Answer_(callId);
            s_mutex.Release();
        }
        
        /// <summary>
        /// Reject an incoming call
        /// </summary>
        /// <param name="callId"></param>
        public void Reject(int callId)
        {
            s_mutex.Wait();
            _sipLib.Reject_(callId);
            s_mutex.Release();
        }


        /// <summary>
        ///     Puts the call on hold.
        /// </summary>
        /// <param name="callId"></param>
        public void Hold(int callId)
        {
            s_mutex.Wait();
            _sipLib.Hold_(callId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Retrieves the call.
        /// </summary>
        /// <param name="callId"></param>
        public void Retrieve(int callId)
        {
            s_mutex.Wait();
            _sipLib.Retrieve_(callId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Blind transfer. The current call will be kept on hold and is transferred to the new number.
        ///     Call with call id -1 to transfer the currently active call.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="callId"></param>
        public void Transfer(string number, int callId)
        {
            s_mutex.Wait();
            _sipLib.Transfer_(number, callId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Attended transfer. Connected the current call to the target call.
        ///     Call with call id or target call id = -1 to transfer any pending incoming call or active outgoing call.
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="targetCallId"></param>
        public void AttendedTransfer(int callId, int targetCallId)
        {
            s_mutex.Wait();
            _sipLib.AttendedTransfer_(callId, targetCallId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Send a DTMF signal over the SIP call or play DTMF Tone on sound card.
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="dtmf"></param>
        public void SendDTMF(int callId, string dtmf)
        {
            s_mutex.Wait();
            _sipLib.SendDTMF_(callId, dtmf);
            s_mutex.Release();
        }

        /// <summary>
        ///     Start recording of a SIP call.
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="filepath"></param>
        public void StartRecording(int callId, string filepath)
        {
            s_mutex.Wait();
            _sipLib.StartRecording_(callId, filepath);
            s_mutex.Release();
        }

        /// <summary>
        ///     Stops a recording of a SIP call.
        /// </summary>
        /// <param name="callId"></param>
        public void StopRecording(int callId)
        {
            s_mutex.Wait();
            _sipLib.StopRecording_(callId);
            s_mutex.Release();
        }

        /// <summary>
        ///     Checks whether a call is recording.
        /// </summary>
        /// <param name="callId"></param>
        /// <returns></returns>
        public bool IsRecording(int callId)
        {
            s_mutex.Wait();
            var ret = _sipLib.IsRecording_(callId);
            s_mutex.Release();
            return ret;
        }

        /// <summary>
        ///     Returns all available audio devices.
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, AudioUtils.DeviceFlow, String>> GetAudioDevices()
        {
            // The lock covers only the call into the library; the returned string is parsed
            // outside it, so other library calls can proceed meanwhile.
            s_mutex.Wait();
            var devstr = _sipLib.GetAudioDevices_();
            s_mutex.Release();
            // A null or whitespace-only device string yields null, not an empty list, so callers
            // must check for null before iterating.
            if (String.IsNullOrWhiteSpace(devstr)) return null;

            var ret = new List<Tuple<int, AudioUtils.DeviceFlow, String>>();
            try
            {
                const String patternDevices34X =
                    @"(?<Index>.+?),(?<Type>.+?),(?<Devicename>.+?)\|";
                // Each device entry must end with "|"; text after the last "|" has no terminator
                // and is dropped. Fields are split lazily on the first two commas, so a device
                // name may itself contain commas. For example "3,C,Mic, USB|" gives index 3,
                // Capture and "Mic, USB".
                foreach (Match row in Regex.Matches(devstr, patternDevices34X, RegexOptions.ExplicitCapture))
                {
                    var index = row.Groups["Index"].Value;
                    var type = row.Groups["Type"].Value;
                    var devicename = row.Groups["Devicename"].Value;
                    // Any type field containing an uppercase "C" counts as a capture device;
                    // everything else, including a lowercase "c", is treated as render.
                    var deviceType = type?.IndexOf("C") != -1 ? AudioUtils.DeviceFlow.Capture : AudioUtils.DeviceFlow.Render;
                    ret.Add(new Tuple<int, AudioUtils.DeviceFlow, String>(Convert.ToInt32(index), deviceType,
                        devicename));
                }
            }
            catch (Exception e)
            {
                // A malformed index makes Convert.ToInt32 throw. The entries parsed before that
                // one are still returned, and the rest of the string is skipped.
                log.Error("", e);
            }

            return ret;
        }

        /// <summary>
        ///     Changes the audio devices used for recording and playing calls.
        /// </summary>
        /// <param name="captureDevice"></param>
        /// <param name="renderDevice"></param>
        public void SetAudioDevices(int captureDevice, int renderDevice)
        {
            s_mutex.Wait();
            _sipLib.SetAudioDevices_(captureDevice, renderDevice);
            s_mutex.Release();
        }

        /// <summary>
        ///     Plays the specified wav file to the specified call.
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="filepath"></param>
        public void PlayWavFile(int callId, string filepath)
        {
            s_mutex.Wait();
            _sipLib.PlayWavFile_(callId, filepath);
            s_mutex.Release();
        }
        /// <summary>
        ///     Places a call to get a presence subscription for a phone number
        /// </summary>
        /// <param name="number"></param>
        public void SubscribeNumber(string number)
        {
            s_mutex.Wait();
            _sipLib.SubscribeNumber_(number);
            s_mutex.Release();
        }

        /// <summary>
        ///     Creates a conference with the two calls.
        /// </summary>
        /// <param name="callId">The ID of the call to add. Conferences will be created with the 2 oldest calls.</param>
        /// <returns>True on success, false on failure.</returns>
        public bool AddToConference(int callId)
        {
            s_mutex.Wait();
            try {
                return _sipLib.AddToConference_(callId);
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        ///     Removes the call from a conference.
        /// </summary>
        /// <param name="callId">The call to remove.</param>
        /// <returns>True on success, false on failure.</returns>
        public bool RemoveFromConference(int callId)
        {
            s_mutex.Wait();
            try {
                return _sipLib.RemoveFromConference_(callId);
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        ///     Mutes the local microphone for the specified party in the call.
        /// </summary>
        /// <param name="callId">The id of the call.</param>
        /// <param name="mute">True to mute, false to unmute.</param>
        public void MuteCall(int callId, bool mute)
        {
            s_mutex.Wait();
            try {
                _sipLib.MuteCall_(callId, mute);
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        /// Adjust the gain of the microphone in percent
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="percent"></param>
        public void SetMicrophoneGain(int callId, int percent)
        {
            s_mutex.Wait();
            try
            {
                _sipLib.SetMicrophoneGain_(callId, percent);
            }
            finally
            {
                s_mutex.Release();
            }
        }
        #endregion

        #region Print Logging

        /// <summary>
        ///     Logging interface for the SIP DLL.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="level"></param>
        public void OnLogging(string text, int level)
        {
            // Library levels 0 to 4 map to Debug through Fatal. Any other value, including a
            // negative one, is logged at Debug rather than dropped.
            switch (level)
            {
                case 0:
                    log.Debug(text);
                    break;
                case 1:
                    log.Info(text);
                    break;
                case 2:
                    log.Warn(text);
                    break;
                case 3:
                    log.Error(text);
                    break;
                case 4:
                    log.Fatal(text);
                    break;
                default:
                    log.Debug(text);
                    break;
            }
        }
        #endregion
    }
}
