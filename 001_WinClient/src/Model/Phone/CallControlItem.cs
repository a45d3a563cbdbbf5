/*
 * Bindable model of one call as shown in the phone UI. It wraps the domain Call and derives
 * read-only flags from it: id, direction, conference, focus, whether pick-up or recording is
 * allowed. It also holds display fields whose setters raise property changes. A thread-pool timer
 * started by StartCallTimer ticks every 100 ms and updates the hh:mm:ss CallTimer text from a
 * stopwatch until StopCallTimer is called.
 */
using System.Diagnostics;
using System.Threading;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using static QUAROZO.Domain.Services.Phone.Telephony;
using QUAROZO.Domain.Services.Settings;

namespace WinClient.Model.Phone
{
    public class CallControlItem : ContactDataHolder
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private Timer? _timer;

        public Call? Call { get; set; }

        /// <summary>
        /// -1 means no Call is attached.
        /// </summary>
        public int CallId => Call?.Id ?? -1;

        public bool IsConferenceCall => Call?.IsConference ?? false;

        /// <summary>
        /// Pick-up is offered only while ringing, and hang-up is always offered; the CallState
        /// setter raises changes for both.
        /// </summary>
        public bool CanPhoneOn => _callState == CallStateType.Ringing;
        public bool CanPhoneOff => true;

        /// <summary>
        /// Recording is allowed only when the deactivate setting reads false. A missing setting
        /// (null) counts as deactivated, so recording is then off.
        /// </summary>
        public bool CanRecordCall => !(ApplicationBaseX.Instance().Settings.GetBoolValue(typeof(SettingDeactivateCallRecordings)) ?? true);

        /// <summary>
        /// Incoming when no Call is attached.
        /// </summary>
        public CallDirectionType CallDirection => Call?.CallDirection ?? CallDirectionType.Incoming;

        public bool HasServerProvidedName => !string.IsNullOrWhiteSpace(ServerProvidedName);

        public string ServerProvidedName
        {
            get
            {
                // Name counts as server provided only when it differs from Number, from the merged
                // contact's full name (empty without a contact) and from DisplayNumber. For
                // example, Name "Alice", Number "0301", DisplayNumber "0301" and no contact give
                // "Alice", while Name "0301" gives an empty string.
                return !(Name != Number && Name != (_mergedContact?.Fullname ?? string.Empty) && Name != DisplayNumber) ? string.Empty : Name;
            }
        }

        public bool HasClientResolvedContactInfo => !string.IsNullOrWhiteSpace(ClientResolvedContactInfo);

        public string ClientResolvedContactInfo => BuildCallContactInfo();

        /// <summary>
        /// Also raises ServerProvidedName, because its value depends on Name.
        /// </summary>
        public void SetName(string name)
        {
            Name = name;
            OnPropertyChanged("ServerProvidedName");
        }

        private string? _datevNotes;
        public string? DatevNotes
        {
            get { return _datevNotes; }
            set
            {
                _datevNotes = value;
                OnPropertyChanged("DatevNotes");
            }
        }

        private string? _remotePartyName;
        public string? RemotePartyName
        {
            get { return _remotePartyName; }
            set
            {
                _remotePartyName = value;
                OnPropertyChanged("RemotePartyName");
            }
        }

        public string FullRedirectInfo
        {
            get
            {
                // Empty unless a redirect name is set; otherwise name "Desk" and number "200" give
                // "Desk (200)".
                if (string.IsNullOrWhiteSpace(_redirectName))
                {
                    return "";
                }
                else
                {
                    return _redirectName + " (" + _redirectNumber + ")";
                }
            }
        }

        private string? _redirectName;
        public string? RedirectName
        {
            get { return _redirectName; }
            set
            {
                _redirectName = value;
                OnPropertyChanged("RedirectName");
            }
        }

        private string? _redirectNumber;
        public string? RedirectNumber
        {
            get { return _redirectNumber; }
            set
            {
                _redirectNumber = value;
                OnPropertyChanged("RedirectNumber");
            }
        }

        private string? _remotePartyNumber;
        public string? RemotePartyNumber
        {
            get { return _remotePartyNumber; }
            set
            {
                _remotePartyNumber = value;
                OnPropertyChanged("RemotePartyNumber");
            }
        }

        private string? _displayNumber;
        public string? DisplayNumber
        {
            get { return _displayNumber; }
            set
            {
                _displayNumber = value;
                OnPropertyChanged("DisplayNumber");
            }
        }

        private string? _callInfo;
        public string? CallInfo
        {
            get { return _callInfo; }
            set
            {
                _callInfo = value;
                OnPropertyChanged("CallInfo");
            }
        }

        private string? _callTimer;
        public string? CallTimer
        {
            get { return _callTimer; }
            set
            {
                _callTimer = value;
                OnPropertyChanged("CallTimer");
            }
        }

        private TimeSpan _callTimerTime;
        public TimeSpan CallTimerTime
        {
            get
            {
                return _callTimerTime;
            }
            set
            {
                _callTimerTime = value;
                // Shows hours, minutes and seconds only, dropping fractions and whole days: 1 h 2
                // min 5.7 s becomes "01:02:05". CallTimer is set only when the text changes, so
                // with 100 ms ticks it changes about once per second.
                var txt = _callTimerTime.ToString(@"hh\:mm\:ss");
                if (txt != _callTimer)
                {
                    CallTimer = txt;
                }
            }
        }

        private CallStateType _callState;
        public CallStateType CallState
        {
            get { return _callState; }
            set
            {
                _callState = value;
                OnPropertyChanged("CallState");
                OnPropertyChanged("CanPhoneOn");
                OnPropertyChanged("CanPhoneOff");
            }
        }

        private string? _additionalInfo;
        public string? AdditionalInfo
        {
            get { return _additionalInfo; }
            set
            {
                _additionalInfo = value;
                OnPropertyChanged("AdditionalInfo");
            }
        }

        private bool _isRecording;
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                _isRecording = value;
                OnPropertyChanged("IsRecording");
            }
        }

        /// <summary>
        /// True only when the attached call is focussed and is not a conference; false without a
        /// Call.
        /// </summary>
        public bool Focussed => (Call?.Focussed ?? false) && Call?.IsConference == false;


        /// <summary>
        /// Does nothing if a timer already exists. Otherwise it restarts the stopwatch from zero
        /// and ticks at once, then every 100 ms on a thread-pool thread, so CallTimer changes are
        /// raised off the UI thread.
        /// </summary>
        public void StartCallTimer()
        {
            if (_timer == null)
            {
                _stopwatch.Restart();
                _timer = new Timer(CallTimerTick, null, 0, 100);
            }
        }

        public void StopCallTimer()
        {
            _stopwatch.Stop();
            if (_timer != null) { _timer.Dispose(); }
        }

        /// <summary>
        /// Runs on the timer thread and pushes the current elapsed time through CallTimerTime.
        /// </summary>
        private void CallTimerTick(Object? o)
        {
            CallTimerTime = _stopwatch.Elapsed;
        }
        
    }
}
