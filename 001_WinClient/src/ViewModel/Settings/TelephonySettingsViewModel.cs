/*
 * Backs the telephony settings tab. Initialize reads each value from the application's settings
 * store and must run before the properties are used, since until then the Setting fields are null.
 * Most options are exposed as the store's Setting objects themselves, while numeric and ringtone
 * values are cached in fields whose setters raise PropertyChanged and write back through
 * Settings.SetValue. The audio codec list is parsed from one comma-separated setting into an
 * ordered collection, and each reorder is saved at once through Utils.SaveAudioCodecs. The call
 * list refresh delay is stored in milliseconds but shown in seconds.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;

namespace WinClient.ViewModel.Settings
{
    public class TelephonySettingsViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        //
        // tab TELEPHONY
        //
        private ObservableCollection<AudioCodec> _audioCodecs = new ObservableCollection<AudioCodec>();
        /// <summary>
        /// Order matters: SaveAudioCodecs hands the items to Utils.SaveAudioCodecs in collection
        /// order, and the move methods change that order.
        /// </summary>
        public ObservableCollection<AudioCodec> AudioCodecs
        {
            get
            {
                return _audioCodecs;
            }
        }

        /// <summary>
        /// Empty string when the setting has no value; File.Exists then returns false for the
        /// matching Exists property.
        /// </summary>
        private string _ringtoneInternSoundFile;
        private string _ringtoneExternSoundFile;

        /// <summary>
        /// Each numeric option is held twice: the int value edited through its property, and the
        /// Setting object for the same option type, exposed through a read-only property.
        /// </summary>
        private Setting _maxInternLengthSetting;
        private int _maxInternLength;

        private Setting _timecallhistoryitemsSetting;
        private int _timecallhistoryitems;
        private Setting _numcallhistoryitemsSetting;
        private int _numcallhistoryitems;
        private Setting _calllistRefreshDelaySetting;
        private int _calllistRefreshDelay;
        private Setting _redirectSettingsPollingTimeSetting;
        private int _redirectSettingsPollingTime;

        /// <summary>
        /// Option handles fetched once in Initialize and returned unchanged by the read-only
        /// properties below.
        /// </summary>
        private Setting _displayUTF8;
        private Setting _useSrtp;
        private Setting _showSrtpSetting;
        private Setting _useLocationInfo;

        private Setting _preventCallWaiting;
        private Setting _signalBusyNumberInput;
        private Setting _taskbarFlashing;
        private Setting _preventCallNotificationWindow;

        private Setting _extendedSpeedDialTooltipInfo;
        private Setting _disableRinging;
        private Setting _disableRingingVMplayer;
        private Setting _signalBusyVMplayer;

        /// <summary>
        /// Only stores the references; no settings are read until Initialize.
        /// </summary>
        public TelephonySettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            this._applicationBase = applicationBase;
            this._baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            _displayUTF8 = _applicationBase.Settings.GetSetting(typeof(SettingEnableSipNameUTF8Decoding));
            _useSrtp = _applicationBase.Settings.GetSetting(typeof(SettingEnableSRTP));
            _preventCallWaiting = _applicationBase.Settings.GetSetting(typeof(SettingPreventCallWaiting));
            _signalBusyNumberInput = _applicationBase.Settings.GetSetting(typeof(SettingSignalBusyNumberInput));
            _taskbarFlashing = _applicationBase.Settings.GetSetting(typeof(SettingTaskbarFlashing));
            _preventCallNotificationWindow = _applicationBase.Settings.GetSetting(typeof(SettingPreventCallNotificationWindow));

            _extendedSpeedDialTooltipInfo = _applicationBase.Settings.GetSetting(typeof(SettingExtendedSpeedDialTooltipInfo));
            _disableRinging = _applicationBase.Settings.GetSetting(typeof(SettingDisableRinging));
            _disableRingingVMplayer = _applicationBase.Settings.GetSetting(typeof(SettingDisableRingingVMplayer));
            _signalBusyVMplayer = _applicationBase.Settings.GetSetting(typeof(SettingSignalBusyVMplayer));
            _showSrtpSetting = _applicationBase.Settings.GetSetting(typeof(SettingShowSRTPSetting));

            // GetIntValue yields null when no value is stored; the fallback reads the store's
            // default by key and casts it to int.
            _maxInternLength = _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? (int)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("maxinternlength");
            _maxInternLengthSetting = _applicationBase.Settings.GetSetting(typeof(SettingMaxInternLength));

            _useLocationInfo = _applicationBase.Settings.GetSetting(typeof(SettingUseLocationInfo));

            _ringtoneInternSoundFile = _applicationBase.Settings.GetStringValue(typeof(SettingRingtoneFileIntern)) ?? "";
            _ringtoneExternSoundFile = _applicationBase.Settings.GetStringValue(typeof(SettingRingtoneFileExtern)) ?? "";

            _timecallhistoryitems = _applicationBase.Settings.GetIntValue(typeof(SettingTimeCallhistoryItems)) ?? (int)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("timecallhistoryitems");
            _timecallhistoryitemsSetting = _applicationBase.Settings.GetSetting(typeof(SettingTimeCallhistoryItems));
            _numcallhistoryitems = _applicationBase.Settings.GetIntValue(typeof(SettingNumCallhistoryItems)) ?? (int)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("numcallhistoryitems");
            _numcallhistoryitemsSetting = _applicationBase.Settings.GetSetting(typeof(SettingNumCallhistoryItems));

            _calllistRefreshDelay = _applicationBase.Settings.GetIntValue(typeof(SettingCallhistoryRefreshDelay)) ?? (int)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("calllistRefreshDelay");
            _calllistRefreshDelaySetting = _applicationBase.Settings.GetSetting(typeof(SettingCallhistoryRefreshDelay));


            _redirectSettingsPollingTime = _applicationBase.Settings.GetIntValue(typeof(SettingRedirectSettingsPollIntervalMinutes)) ?? (int)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("redirectSettingsPollingTime");
            _redirectSettingsPollingTimeSetting = _applicationBase.Settings.GetSetting(typeof(SettingRedirectSettingsPollIntervalMinutes));

            try
            {
                // Each entry ends in a three-character marker: "G722(T)" becomes name G722,
                // active; any other three-character ending gives an inactive codec with those
                // three characters cut off. An entry shorter than three characters makes Substring
                // throw, as does a null setting value on Split; the empty catch then stops parsing
                // and keeps only the codecs added so far. Nothing is cleared first, so a second
                // Initialize appends the list again.
                string[] allAudioCodecs = _applicationBase.Settings.GetStringValue(typeof(SettingAudioCodecs)).Split(',');
                foreach (string i in allAudioCodecs)
                {
                    string name = i.Trim();
                    string n = name.Substring(0, name.Length - 3);
                    bool active = name.Substring(name.Length - 3) == "(T)";
                    _audioCodecs.Add(new AudioCodec() { Active = active, Name = n });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Persists the whole collection in its current order; called after every move that changes
        /// the order.
        /// </summary>
        public void SaveAudioCodecs()
        {
            Utils.SaveAudioCodecs(_audioCodecs.ToList());
        }

        /// <summary>
        /// Null is ignored, and an item already first is left in place without saving. Example:
        /// with [A, B, C], moving B gives [B, A, C], which is then saved.
        /// </summary>
        public void AudioCodecsMoveUp(AudioCodec audioCodec)
        {
            if (audioCodec == null)
            {
                return;
            }

            int index = _audioCodecs.IndexOf(audioCodec);
            // not at the beginning (because then can't move up)
            if (index > 0)
            {
                // (move(thing_to_move_index, new_index))
                _audioCodecs.Move(index, index - 1);
                SaveAudioCodecs();
            }
        }

        /// <summary>
        /// Mirror of AudioCodecsMoveUp: with [A, B, C], moving B gives [A, C, B]; the last item
        /// stays put and nothing is saved.
        /// </summary>
        public void AudioCodecsMoveDown(AudioCodec audioCodec)
        {
            if (audioCodec == null)
            {
                return;
            }
            int index = _audioCodecs.IndexOf(audioCodec);
            // not at the end (because then can't move down)
            if (index < (_audioCodecs.Count - 1))
            {
                // (move(thing_to_move_index, new_index))
                _audioCodecs.Move(index, index + 1);
                SaveAudioCodecs();
            }
        }

        //
        // tab TELEPHONY
        //
        public bool RingtoneInternSoundFileExists
        {
            // Checked on every read rather than cached, so it reflects the file on disk at the
            // moment a binding asks.
            get { return File.Exists(_ringtoneInternSoundFile); }
        }
        public string RingtoneInternSoundFile
        {
            get
            {
                return _ringtoneInternSoundFile;
            }
            // Both names are raised because the Exists property is derived from this path; the new
            // path is cached and saved even when no file exists there.
            set
            {
                _ringtoneInternSoundFile = value;
                OnPropertyChanged("RingtoneInternSoundFile");
                OnPropertyChanged("RingtoneInternSoundFileExists");

                _applicationBase.Settings.SetValue(typeof(SettingRingtoneFileIntern), value);
            }
        }
        public bool RingtoneExternSoundFileExists
        {
            get { return File.Exists(_ringtoneExternSoundFile); }
        }
        public string RingtoneExternSoundFile
        {
            get
            {
                return _ringtoneExternSoundFile;
            }
            // Same pattern as RingtoneInternSoundFile, for the external ringtone setting.
            set
            {
                _ringtoneExternSoundFile = value;
                OnPropertyChanged("RingtoneExternSoundFile");
                OnPropertyChanged("RingtoneExternSoundFileExists");
                _applicationBase.Settings.SetValue(typeof(SettingRingtoneFileExtern), value);
            }
        }

        public Setting MaxInternLengthSetting
        {
            get
            {
                return _maxInternLengthSetting;
            }
        }
        public int MaxInternLength
        {
            get
            {
                return _maxInternLength;
            }
            // Writes to the store on every assignment, even when the value is unchanged.
            set
            {
                _maxInternLength = value;
                OnPropertyChanged("MaxInternLength");
                _applicationBase.Settings.SetValue(typeof(SettingMaxInternLength), value);
            }
        }
        public Setting TimecallhistoryitemsSetting
        {
            get
            {
                return _timecallhistoryitemsSetting;
            }
        }
        public int TimeCallhistoryitems
        {
            get
            {
                return _timecallhistoryitems;
            }
            set
            {
                _timecallhistoryitems = value;
                OnPropertyChanged("TimeCallhistoryitems");
                _applicationBase.Settings.SetValue(typeof(SettingTimeCallhistoryItems), value);
            }
        }
        public Setting NumcallhistoryitemsSetting
        {
            get
            {
                return _numcallhistoryitemsSetting;
            }
        }
        public int NumCallhistoryitems
        {
            get
            {
                return _numcallhistoryitems;
            }
            set
            {
                _numcallhistoryitems = value;
                OnPropertyChanged("NumCallhistoryitems");
                _applicationBase.Settings.SetValue(typeof(SettingNumCallhistoryItems), value);
            }
        }
        public Setting CalllistRefreshDelaySetting
        {
            get
            {
                return _calllistRefreshDelaySetting;
            }
        }
        /// <summary>
        /// The field and the store keep milliseconds while the property works in whole seconds: a
        /// stored 5500 reads as 5 by integer division, and setting 7 caches and saves 7000.
        /// </summary>
        public int CalllistRefreshDelay
        {
            get
            {
                return _calllistRefreshDelay / 1000;
            }
            set
            {
                _calllistRefreshDelay = value * 1000;
                OnPropertyChanged("CalllistRefreshDelay");
                _applicationBase.Settings.SetValue(typeof(SettingCallhistoryRefreshDelay), value * 1000);
            }
        }
        public Setting RedirectSettingsPollingTimeSetting
        {
            get
            {
                return _redirectSettingsPollingTimeSetting;
            }
        }
        public int RedirectSettingsPollingTime
        {
            get
            {
                return _redirectSettingsPollingTime;
            }
            // UpdatePollingTimer is called after the new minutes value is saved, so the
            // redirection helper is told about the change on every assignment.
            set
            {
                _redirectSettingsPollingTime = value;
                OnPropertyChanged("RedirectSettingsPollingTime");
                _applicationBase.Settings.SetValue(typeof(SettingRedirectSettingsPollIntervalMinutes), value);
                _applicationBase.RedirectionHelper.UpdatePollingTimer();
            }
        }
        /// <summary>
        /// Returned exactly as fetched in Initialize and never replaced, so none of these
        /// properties raise PropertyChanged.
        /// </summary>
        public Setting DisplayUTF8
        {
            get
            {
                return _displayUTF8;
            }
        }
        public Setting UseSrtp
        {
            get
            {
                return _useSrtp;
            }
        }
        /// <summary>
        /// Unlike the other options this returns a plain bool: false when UIValue is null or not a
        /// bool. It is read-only, and nothing in this class tells bindings when UIValue changes.
        /// </summary>
        public bool ShowSrtpSetting
        {
            get
            {
                if (_showSrtpSetting.UIValue is not bool)
                {
                    return false;
                }
                return (bool)_showSrtpSetting.UIValue;
            }
        }
        public Setting UseLocationInfo
        {
            get
            {
                return _useLocationInfo;
            }
        }
        public Setting PreventCallWaiting
        {
            get
            {
                return _preventCallWaiting;
            }
        }
        public Setting SignalBusyNumberInput
        {
            get
            {
                return _signalBusyNumberInput;
            }
        }
        public Setting TaskbarFlashing
        {
            get
            {
                return _taskbarFlashing;
            }
        }
        public Setting PreventCallNotificationWindow
        {
            get
            {
                return _preventCallNotificationWindow;
            }
        }
        public Setting ExtendedSpeedDialTooltipInfo
        {
            get
            {
                return _extendedSpeedDialTooltipInfo;
            }
        }
        public Setting DisableRinging
        {
            get
            {
                return _disableRinging;
            }
        }
        public Setting DisableRingingVMplayer
        {
            get
            {
                return _disableRingingVMplayer;
            }
        }
        public Setting SignalBusyVMplayer
        {
            get
            {
                return _signalBusyVMplayer;
            }
        }

        #region boilerplate
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters in this class pass property names explicitly, which also lets them raise a
        /// second, derived name such as the ringtone Exists properties.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion boilerplate
    }
}
