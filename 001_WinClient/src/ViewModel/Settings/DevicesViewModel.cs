/*
 * Backs the audio-device settings page. It fills three bindable device lists from the audio device
 * service and keeps the selected playback, capture and ringtone device ids. When the user picks a
 * device it saves the choice to settings and tells the service to switch devices. Initialize must
 * run first: it loads stored values, builds the profile collection with a sorted view, and
 * subscribes to application events that later refill the lists, refresh profiles or mirror profile
 * changes made elsewhere. The three lock flags are shared between FillAudioDeviceLists and the
 * device-id setters; while a flag is set, its setter only updates the shown selection.
 */
using PluginBase;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace WinClient.ViewModel.Settings
{
    /// <summary>
    /// Raises PropertyChanged so WPF bindings on the settings page pick up changed values.
    /// </summary>
    public class DevicesViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        public event PropertyChangedEventHandler? PropertyChanged;

        // Device lists used in the GUI (XAML:DataGrid/ListView/ComboBox)
        private ObservableCollection<AudioDevice> _audioPlaybackDevices = new ObservableCollection<AudioDevice>();
        private ObservableCollection<AudioDevice> _audioCaptureDevices = new ObservableCollection<AudioDevice>();
        private ObservableCollection<AudioDevice> _audioRingtoneDevices = new ObservableCollection<AudioDevice>();
        
        public ObservableCollection<AudioDevice> AudioPlaybackDevices { get { return _audioPlaybackDevices; } }
        public ObservableCollection<AudioDevice> AudioCaptureDevices { get { return _audioCaptureDevices; } }
        public ObservableCollection<AudioDevice> AudioRingtoneDevices { get { return _audioRingtoneDevices; } }

        /// <summary>
        /// Static, so only one playback-setter call runs at a time across every instance of this
        /// view model; capture has its own semaphore, and the ringtone setter takes none.
        /// </summary>
        private static readonly SemaphoreSlim s_renderDeviceMutex = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim s_captureDeviceMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each selection starts at the placeholder id that FillAudioDeviceLists puts at the top of
        /// its list; ringtone uses the general default device rather than the communication one.
        /// </summary>
        private string _currentAudioPlaybackDeviceId = AudioDevice.DefaultCommunicationDevice;
        private string _currentAudioCaptureDeviceId = AudioDevice.DefaultCommunicationDevice;
        private string _currentAudioRingtoneDeviceId = AudioDevice.DefaultDevice;

        /// <summary>
        /// While true, the matching device-id setter stores and shows the new id but does not save
        /// it to settings or ask the service to switch devices.
        /// </summary>
        private bool _lockRenderDeviceUpdate = false;
        private bool _lockCaptureDeviceUpdate = false;
        private bool _lockRingtoneDeviceUpdate = false;

        private Setting? _noAudioSetting = null;
        private bool _noAudio = false;

        private Setting? _warningLowAudioLevelLimitSetting = null;
        /// <summary>
        /// Same fallback as Initialize uses when the setting has no value.
        /// </summary>
        private int _warningLowAudioLevelLimit = 10;

        private Setting? _warningLowMicrophoneLevelLimitSetting = null;
        private int _warningLowMicrophoneLevelLimit = 10;

        private Setting? _gainLevelMicrophoneSetting = null;
        private int _gainLevelMicrophone = 0;

        /// <summary>
        /// Id of the active profile, or 0 when none is active; ActivateAudioProfile resets it to 0
        /// before looking for the match.
        /// </summary>
        public long _currentAudioProfileId = 0;

        /// <summary>
        /// Null until Initialize runs; members that use the null-forgiving operator on it or on
        /// _audioProfilesRaw assume Initialize has already run.
        /// </summary>
        private CollectionView? _audioProfiles = null!;
        private ObservableCollection<AudioProfile>? _audioProfilesRaw = null;

        public DevicesViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            // Falls back to the registered default for "noAudio" when no stored value exists.
            _noAudio = _applicationBase.Settings.GetBoolValue(typeof(SettingNoAudio)) ?? (bool)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("noAudio");
            _noAudioSetting = _applicationBase.Settings.GetSetting(typeof(SettingNoAudio));

            _warningLowAudioLevelLimitSetting = _applicationBase.Settings.GetSetting(typeof(SettingWarningLowAudioLevelLimit));
            _warningLowAudioLevelLimit = _applicationBase.Settings.GetIntValue(typeof(SettingWarningLowAudioLevelLimit)) ?? 10;

            _warningLowMicrophoneLevelLimitSetting = _applicationBase.Settings.GetSetting(typeof(SettingWarningLowMicrophoneLevelLimit));
            _warningLowMicrophoneLevelLimit = _applicationBase.Settings.GetIntValue(typeof(SettingWarningLowMicrophoneLevelLimit)) ?? 10;

            _gainLevelMicrophoneSetting = _applicationBase.Settings.GetSetting(typeof(SettingGainLevelMicrophone));
            _gainLevelMicrophone = _applicationBase.Settings.GetIntValue(typeof(SettingGainLevelMicrophone)) ?? 0;

            // Passing true means the selections read back from the service are shown without being
            // saved again.
            FillAudioDeviceLists(true);

            // Audio profiles preparation
            _audioProfilesRaw = new ObservableCollection<AudioProfile>();

            List<AudioProfile>? audioProfiles = _applicationBase.AudioDeviceService.GetAudioProfiles();
            if (audioProfiles != null)
            {
                foreach (AudioProfile audioProfile in audioProfiles)
                {
                    _audioProfilesRaw.Add(audioProfile);
                }
            }

            // The default view wraps the raw collection, so adds and removes on _audioProfilesRaw
            // show up in it; the sort applies only to the view, and the raw list keeps insertion
            // order.
            _audioProfiles = (CollectionView?)CollectionViewSource.GetDefaultView(_audioProfilesRaw);
            _audioProfiles.SortDescriptions.Add(new SortDescription(propertyName: "Name", direction: ListSortDirection.Descending));

            // Setup event handlers
            _applicationBase.EVENTS.AudioDeviceListChange += OnAudioDeviceListChange;
            _applicationBase.EVENTS.AudioDefaultProfileChange += OnAudioDefaultProfileChange;
            _applicationBase.EVENTS.CloneUpdate += OnCloneUpdate;
        }

        /// <summary>
        /// Mirrors profile changes raised by other parts of the application into this page.
        /// </summary>
        protected void OnCloneUpdate(object? sender, object userdata)
        {
            // Ignores events with no sender and events this instance raised itself.
            if (sender != null && sender != this)
            {
                if (sender is AudioProfile profile)
                {
                    if (profile.Active)
                    {
                        // Visual-only activation: the profile is marked active here but devices
                        // are not switched again and nothing is logged.
                        ActivateAudioProfile(profile.Id, true, true);
                    }

                    // An empty property name tells WPF that every property of this object may have
                    // changed.
                    OnPropertyChanged("");
                }
            }
        }

        /// <summary>
        /// Keeps at most one default profile in the list by clearing the flag on all others.
        /// </summary>
        private void OnAudioDefaultProfileChange(long profileId)
        {
            foreach (AudioProfile audioProfile in _audioProfilesRaw!)
            {
                // The profile with the matching id is left as it is; this handler never sets
                // IsDefault to true.
                if (audioProfile.Id != profileId)
                {
                    audioProfile.IsDefault = false;
                }
            }
        }

        private void OnAudioDeviceListChange()
        {
            // Profiles are refreshed after the lists because they refer to devices that may have
            // been added or removed.
            FillAudioDeviceLists(true);
            RefreshAudioProfiles();
        }

        /// <summary>
        /// The parameter sets the lock flags for the refill; every call in this class passes true.
        /// </summary>
        private void FillAudioDeviceLists(bool lockAdditionalActions)
        {
            _lockRenderDeviceUpdate = lockAdditionalActions;
            _lockCaptureDeviceUpdate = lockAdditionalActions;
            _lockRingtoneDeviceUpdate = lockAdditionalActions;

            // Invoke runs the refill on the UI thread and waits for it, because the bound
            // collections must be changed on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _audioPlaybackDevices.Clear();
                // Index 0 of the playback list is a placeholder entry that stands for the default
                // communication device.
                _audioPlaybackDevices.Add(new AudioDevice() { DeviceId = AudioDevice.DefaultCommunicationDevice, FriendlyName = Localization.GetString("Einstellungen_Devices_Audio_StandardCommunicationDevice") });

                foreach (AudioDevice audioDevice in _applicationBase.AudioDeviceService.RenderDevices)
                {
                    _audioPlaybackDevices.Add(audioDevice);
                }
                // Assigns through the property so the UI is notified; the lock flag keeps the id
                // from being saved back.
                CurrentAudioPlaybackDeviceId = _applicationBase.AudioDeviceService.GetSettingsRenderDeviceId();

                _audioCaptureDevices.Clear();
                _audioCaptureDevices.Add(new AudioDevice() { DeviceId = AudioDevice.DefaultCommunicationDevice, FriendlyName = Localization.GetString("Einstellungen_Devices_Audio_StandardCommunicationDevice") });
                foreach (AudioDevice audioDevice in _applicationBase.AudioDeviceService.CaptureDevices)
                {
                    _audioCaptureDevices.Add(audioDevice);
                }
                CurrentAudioCaptureDeviceId = _applicationBase.AudioDeviceService.GetSettingsCaptureDeviceId();

                _audioRingtoneDevices.Clear();
                // The ringtone list offers the same render devices as playback, but its
                // placeholder is the general default device.
                _audioRingtoneDevices.Add(new AudioDevice() { DeviceId = AudioDevice.DefaultDevice, FriendlyName = Localization.GetString("Einstellungen_Devices_Audio_StandardDevice") });
                foreach (AudioDevice audioDevice in _applicationBase.AudioDeviceService.RenderDevices)
                {
                    _audioRingtoneDevices.Add(audioDevice);
                }
                CurrentAudioRingtoneDeviceId = _applicationBase.AudioDeviceService.GetSettingsRingtoneDeviceId();
            });

            // Safe to clear here because Invoke has already returned, so every setter call made
            // during the refill has finished.
            _lockRenderDeviceUpdate = false;
            _lockCaptureDeviceUpdate = false;
            _lockRingtoneDeviceUpdate = false;
        }

        public void AddAudioProfile(AudioProfile audioProfile)
        {
            // A profile with an empty or whitespace name is ignored.
            if (string.IsNullOrWhiteSpace(audioProfile.Name))
            {
                return;
            }

            // A profile whose Id is already in the list is ignored, so adding the same profile
            // twice has no effect.
            if (_audioProfilesRaw!.Any(q => q.Id == audioProfile.Id) == false)
            {
                // Keeps at most one profile active: an incoming active profile first deactivates
                // all existing ones.
                if (audioProfile.Active)
                {
                    // Deactivate all profiles
                    foreach (AudioProfile profile in _audioProfilesRaw)
                    {
                        profile.Active = false;
                    }
                }
                
                _audioProfilesRaw.Add(audioProfile);
                // Only HasAudioProfiles is raised; the collection itself notifies the view of the
                // new item.
                OnPropertyChanged(nameof(HasAudioProfiles));
            }
        }

        /// <summary>
        /// Sets the named profile to the given state and every other profile to inactive. Example:
        /// with profiles 3 and 7, calling (7, true) leaves 7 active and 3 inactive with the current
        /// id 7; calling (7, false) or an unknown id leaves all inactive with the current id 0.
        /// </summary>
        public void ActivateAudioProfile(long audioProfileId, bool activate, bool onlyVisual = false)
        {
            _currentAudioProfileId = 0;

            // Iterates the sorted view rather than the raw collection; both hold the same
            // profiles.
            foreach (AudioProfile audioProfile in _audioProfiles!)
            {
                if (audioProfile.Id == audioProfileId)
                {
                    audioProfile.Active = activate;

                    if (audioProfile.Active)
                    {
                        _currentAudioProfileId = audioProfile.Id;

                        // Visual-only calls skip the log entry and, below, the device switch.
                        if (!onlyVisual)
                        {
                            log.Debug($"Activate audio profile: {audioProfile.Name} (render: {audioProfile.RenderDeviceName}, capture: {audioProfile.CaptureDeviceName}, ringtone: {audioProfile.RingtoneDeviceName})");
                        }
                    }
                }
                else
                {
                    audioProfile.Active = false;
                }
            }

            OnPropertyChanged(nameof(IsAudioProfileActive));
            OnPropertyChanged(nameof(CurrentAudioProfileId));

            if (!onlyVisual)
            {
                // Lets the audio device service apply the devices for the now active profile.
                _applicationBase.AudioDeviceService.ActivateDevices();
            }
        }

        /// <summary>
        /// Clears every profile and the current id without asking the service to switch devices.
        /// </summary>
        public void DeActivateAllAudioProfiles()
        {
            _currentAudioProfileId = 0;

            foreach (AudioProfile audioProfile in _audioProfiles!)
            {
                audioProfile.Active = false;
            }

            OnPropertyChanged(nameof(IsAudioProfileActive));
            OnPropertyChanged(nameof(CurrentAudioProfileId));
        }

        public void RemoveAudioProfile(AudioProfile? audioProfile)
        {
            if (audioProfile != null)
            {
                // The profile leaves the list only when its own Delete reports success; otherwise
                // the list stays unchanged.
                bool deleted = audioProfile.Delete();
                if (deleted)
                {
                    _audioProfilesRaw!.Remove(audioProfile);
                    RefreshAudioProfileList();
                }
            }
        }

        /// <summary>
        /// Re-evaluates the sorted view and notifies the properties that depend on the profile
        /// list.
        /// </summary>
        private void RefreshAudioProfileList()
        {
            _audioProfiles!.Refresh();
            OnPropertyChanged(nameof(AudioProfiles));
            OnPropertyChanged(nameof(IsAudioProfileActive));
            OnPropertyChanged(nameof(HasAudioProfiles));
        }

        /// <summary>
        /// Shows a device id chosen elsewhere without saving it or switching devices again.
        /// </summary>
        public void SetCurrentAudioPlaybackDeviceId(string id)
        {
            _lockRenderDeviceUpdate = true;
            CurrentAudioPlaybackDeviceId = id;
            _lockRenderDeviceUpdate = false;
        }

        public Setting? NoAudioSetting
        {
            get { return _noAudioSetting; }
        }

        public bool NoAudio
        {
            get
            {
                return _noAudio;
            }
            set
            {
                _noAudio = value;
                OnPropertyChanged(nameof(NoAudio));
                // The value is stored before it is applied to the application base.
                _applicationBase.Settings.SetValue(typeof(SettingNoAudio), value);

                // IsCtiForced always follows NoAudio: turning audio off forces it on, and turning
                // audio on clears it.
                _applicationBase.IsCtiForced = value;
            }
        }

        public Setting? WarningLowAudioLevelLimitSetting
        {
            get { return _warningLowAudioLevelLimitSetting; }
        }

        public int WarningLowAudioLevelLimit
        {
            get
            {
                return _warningLowAudioLevelLimit;
            }
            set
            {
                _warningLowAudioLevelLimit = value;
                OnPropertyChanged(nameof(WarningLowAudioLevelLimit));
                _applicationBase.Settings.SetValue(typeof(SettingWarningLowAudioLevelLimit), value);
            }
        }

        public Setting? WarningLowMicrophoneLevelLimitSetting
        {
            get { return _warningLowMicrophoneLevelLimitSetting; }
        }

        public int WarningLowMicrophoneLevelLimit
        {
            get
            {
                return _warningLowMicrophoneLevelLimit;
            }
            set
            {
                _warningLowMicrophoneLevelLimit = value;
                OnPropertyChanged(nameof(WarningLowMicrophoneLevelLimit));
                _applicationBase.Settings.SetValue(typeof(SettingWarningLowMicrophoneLevelLimit), value);
            }
        }

        public Setting? GainLevelMicrophoneSetting
        {
            get { return _gainLevelMicrophoneSetting; }
        }

        public int GainLevelMicrophone
        {
            get
            {
                return _gainLevelMicrophone;
            }
            set
            {
                _gainLevelMicrophone = value;
                OnPropertyChanged(nameof(GainLevelMicrophone));
                _applicationBase.Settings.SetValue(typeof(SettingGainLevelMicrophone), value);

                // Besides saving the value, the new gain is applied right away to every call.
                _applicationBase.Telephony.SetMicrophoneGainForAllCalls(value);
            }
        }

        public bool IsAudioProfileActive
        {
            get
            {
                if (_audioProfilesRaw == null)
                {
                    return false;
                }

                // True when any profile in the raw list is active.
                return _audioProfilesRaw.Any(p => p.Active);
            }
        }

        public bool HasAudioProfiles
        {
            get
            {
                return _audioProfilesRaw != null && _audioProfilesRaw.Count > 0;
            }
        }

        public long CurrentAudioProfileId
        {
            get
            {
                return _currentAudioProfileId;
            }
            set
            {
                _currentAudioProfileId = value;
                // Selecting a profile through a binding only marks it active on screen; the
                // devices are switched only by a non-visual ActivateAudioProfile call.
                ActivateAudioProfile(_currentAudioProfileId, true, true);
            }
        }

        public string CurrentAudioPlaybackDeviceId
        {
            get
            {
                return _currentAudioPlaybackDeviceId;
            }
            set
            {
                // Blocks until no other playback-setter call is running; the finally block
                // releases it even if saving or switching throws.
                s_renderDeviceMutex.Wait();
                try
                {

                _currentAudioPlaybackDeviceId = value;
                OnPropertyChanged(nameof(CurrentAudioPlaybackDeviceId));

                // The shown value is always updated, but it is saved only when no refill or
                // SetCurrentAudioPlaybackDeviceId call holds the lock.
                if (_lockRenderDeviceUpdate == false)
                {
                    // An id not present in the list is shown but neither saved nor applied.
                    AudioDevice? device = _audioPlaybackDevices.FirstOrDefault(a => a.DeviceId == value);
                    if (device != null)
                    {
                        _applicationBase.Settings.SetValue(typeof(SettingAudioPlaybackDevice), device);
                        _applicationBase.AudioDeviceService.UpdateRenderDevice();
                    }
                }

                }
                finally
                {
                    s_renderDeviceMutex.Release();
                }
            }
        }

        /// <summary>
        /// Same as SetCurrentAudioPlaybackDeviceId, for the capture device.
        /// </summary>
        public void SetCurrentAudioCaptureDeviceId(string id)
        {
            _lockCaptureDeviceUpdate = true;
            CurrentAudioCaptureDeviceId = id;
            _lockCaptureDeviceUpdate = false;
        }

        public string CurrentAudioCaptureDeviceId
        {
            get
            {
                return _currentAudioCaptureDeviceId;
            }
            set
            {
                // Serializes capture-device changes across all instances, mirroring the playback
                // setter.
                s_captureDeviceMutex.Wait();
                try
                {

                _currentAudioCaptureDeviceId = value;
                OnPropertyChanged(nameof(CurrentAudioCaptureDeviceId));

                if (_lockCaptureDeviceUpdate == false)
                {
                    AudioDevice? device = _audioCaptureDevices.FirstOrDefault(a => a.DeviceId == value);
                    if (device != null)
                    {
                        // The selected capture device is stored under the recording-device
                        // setting.
                        _applicationBase.Settings.SetValue(typeof(SettingAudioRecordingDevice), device);
                        _applicationBase.AudioDeviceService.UpdateCaptureDevice();
                    }
                }

                }
                finally
                {
                    s_captureDeviceMutex.Release();
                }
            }
        }

        public string CurrentAudioRingtoneDeviceId
        {
            get
            {
                return _currentAudioRingtoneDeviceId;
            }
            set
            {
                _currentAudioRingtoneDeviceId = value;
                OnPropertyChanged(nameof(CurrentAudioRingtoneDeviceId));

                // Same save-and-switch rule as the playback setter, without a semaphore.
                if (_lockRingtoneDeviceUpdate == false)
                {
                    AudioDevice? device = _audioRingtoneDevices.FirstOrDefault(a => a.DeviceId == value);
                    if (device != null)
                    {
                        _applicationBase.Settings.SetValue(typeof(SettingAudioRingtoneDevice), device);
                        _applicationBase.AudioDeviceService.UpdateRingtoneDevice();
                    }
                }
            }
        }
        /// <summary>
        /// Asks each profile to refresh itself, used after the device list changed.
        /// </summary>
        public void RefreshAudioProfiles()
        {
            foreach (AudioProfile audioProfile in _audioProfilesRaw!)
            {
                audioProfile.Refresh();
            }
        }

        public CollectionView? AudioProfiles
        {
            get
            {
                return _audioProfiles;
            }
        }

        /// <summary>
        /// Any name is passed through unchecked; an empty string marks all properties as changed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
