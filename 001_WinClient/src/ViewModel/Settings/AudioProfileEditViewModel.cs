/*
 * Holds one audio profile for editing, together with bindable lists of the playback, capture and
 * ringtone devices offered for it. SetAudioProfile is the entry point: it replaces the profile,
 * which notifies the view, and then rebuilds all three device lists from the application's
 * AudioDeviceService. The lists therefore stay empty until it has been called once. Initialize
 * does nothing.
 */
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WinClient.Model;

namespace WinClient.ViewModel.Settings
{
    public class AudioProfileEditViewModel : INotifyPropertyChanged
    {
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase = null;
        public SettingsViewModel _baseViewModel;

        QUAROZO.Domain.Models.Audio.AudioProfile _audioProfile;

        /// <summary>
        /// The collections are created once and only cleared and refilled, so views bound to these
        /// read-only properties keep receiving change notifications without rebinding.
        /// </summary>
        private ObservableCollection<AudioDevice> _audioPlaybackDevices = new ObservableCollection<AudioDevice>();
        public ObservableCollection<AudioDevice> AudioPlaybackDevices { get => _audioPlaybackDevices; }
        private ObservableCollection<AudioDevice> _audioCaptureDevices = new ObservableCollection<AudioDevice>();
        public ObservableCollection<AudioDevice> AudioCaptureDevices { get => _audioCaptureDevices; }
        private ObservableCollection<AudioDevice> _audioRingtoneDevices = new ObservableCollection<AudioDevice>();
        public ObservableCollection<AudioDevice> AudioRingtoneDevices { get => _audioRingtoneDevices; }

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public AudioProfileEditViewModel(QUAROZO.Domain.Models.Others.ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            
        }

        private void LoadDeviceLists()
        {
            _audioPlaybackDevices.Clear();
            foreach (var audioDevice in _applicationBase.AudioDeviceService.RenderDevices)
            {
                _audioPlaybackDevices.Add(audioDevice);
            }
            _audioCaptureDevices.Clear();
            foreach (var audioDevice in _applicationBase.AudioDeviceService.CaptureDevices)
            {
                _audioCaptureDevices.Add(audioDevice);
            }
            // The ringtone list is filled from RenderDevices, the same source as the playback
            // list, so both offer identical devices.
            _audioRingtoneDevices.Clear();
            foreach (var audioDevice in _applicationBase.AudioDeviceService.RenderDevices)
            {
                _audioRingtoneDevices.Add(audioDevice);
            }
        }

        public void SetAudioProfile(AudioProfile audioProfile)
        {
            AudioProfile = audioProfile;
            // The profile is assigned before the lists are reloaded, and the lists are reloaded on
            // every call, even when the same profile is set again.
            LoadDeviceLists();
        }

        public AudioProfile AudioProfile
        {
            get => _audioProfile;
            set
            {
                // There is no equality check, so every assignment raises the notification,
                // including an unchanged or null profile.
                _audioProfile = value;
                OnPropertyChanged(nameof(AudioProfile));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
