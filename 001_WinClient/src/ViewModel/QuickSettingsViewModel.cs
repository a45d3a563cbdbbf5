/*
 * Keeps a render and a capture volume on a 0–100 scale in step with the audio device service, in
 * both directions, and exposes the cached settings view model. The constructor takes Settings from
 * SettingsViewModel.Create and subscribes to three singleton events. SettingsLoaded refreshes
 * every binding, SettingsInitialized copies the audio-profile flag from Settings.Devices, and
 * VolumeChange pulls device-side levels in. User edits go the other way through the volume
 * setters.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services;
using QUAROZO.Domain.Services.Logging;
using System;
using System.ComponentModel;
using System.Windows;
using WinClient.Model;

namespace WinClient.ViewModel
{
    public class QuickSettingsViewModel : INotifyPropertyChanged
    {
        private readonly ApplicationBase _applicationBaseUI;
        private readonly ApplicationBaseX _applicationBase;
        private bool _isAudioProfilesSelected = false;
        private double _renderVolume = 0;
        private double _captureVolume = 0;

        public SettingsViewModel Settings { get; set; }
        /// <summary>
        /// While either flag is true, VolumeChange leaves that volume alone, so a device report
        /// cannot overwrite a value still being dragged. Callers must set and clear the flags
        /// themselves.
        /// </summary>
        public bool IsManuallySettingRenderVolume { get; set; } = false;
        public bool IsManuallySettingCaptureVolume { get; set; } = false;
        public GlobalViewModel GlobalViewModel { get => _applicationBaseUI.GlobalViewModel; }

        public QuickSettingsViewModel(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            Settings = SettingsViewModel.Create(_applicationBaseUI);

            _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;
            _applicationBase.EVENTS.VolumeChange += OnVolumeChange;
            _applicationBase.EVENTS.SettingsInitialized += OnSettingsInitialized;
        }

        public void LoadSettings()
        {
            // An empty property name tells WPF that all properties changed, so every binding
            // re-reads.
            OnPropertyChanged("");
        }

        private void OnSettingsLoaded(object sender, EventArgs e)
        {
            LoadSettings();
        }

        private void OnSettingsInitialized(object sender, EventArgs e)
        {
            IsAudioProfilesSelected = Settings.Devices.IsAudioProfileActive;
        }

        /// <summary>
        /// Matches the event's device id against the current capture and render devices and scales
        /// the 0–1 level to percent, e.g. 0.35 becomes 35. It writes the backing field rather than
        /// the property, so the value is not sent back to the service. The muted flag is not used.
        /// </summary>
        private void OnVolumeChange(string deviceId, float volume, bool muted)
        {
            var captureDevice = _applicationBase.AudioDeviceService.GetCurrentCaptureDevice();
            if (captureDevice is not null && captureDevice.DeviceId == deviceId && !IsManuallySettingCaptureVolume)
            {
                _captureVolume = volume * 100;
                OnPropertyChanged("CaptureVolume");
            }
            if (!IsManuallySettingRenderVolume)
            {
                var renderDevice = _applicationBase.AudioDeviceService.GetCurrentRenderDevice();
                if (renderDevice is not null && renderDevice.DeviceId == deviceId)
                {
                    _renderVolume = volume * 100;
                    OnPropertyChanged("RenderVolume");
                }
            }
        }

        public bool IsAudioProfilesSelected
        {
            get => _isAudioProfilesSelected;
            set
            {
                _isAudioProfilesSelected = value;
                OnPropertyChanged("IsAudioProfilesSelected");
            }
        }
        public double RenderVolume
        {
            get => _renderVolume;
            set
            {
                _renderVolume = value;
                OnPropertyChanged("RenderVolume");
                // Converts back to the service's 0–1 range, e.g. 50 becomes 0.5f, after the
                // notification has been raised.
                _applicationBase.AudioDeviceService.SetRenderVolume((float)(value / 100));

            }
        }
        public double CaptureVolume
        {
            get => _captureVolume;
            set
            {
                _captureVolume = value;
                OnPropertyChanged("CaptureVolume");
                _applicationBase.AudioDeviceService.SetCaptureVolume((float)(value / 100));
            }
        }

        ////// INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
