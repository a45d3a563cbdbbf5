/*
 * Contract for the audio device service: render and capture device lists and lookups, current
 * volume and mute, tone playback, and reading, checking, migrating, activating and switching audio
 * profiles.
 */
using System.Collections.Generic;
using QUAROZO.Domain.Models.Audio;


namespace QUAROZO.Domain.Services.Audio.Interfaces
{
    public interface IAudioDeviceService
    {
        /// <summary>
        /// A float here, while AudioProfile stores its volumes as ints.
        /// </summary>
        float CurrentRenderVolume { get; set; }

        bool CurrentRenderMuted { get; set; }

        List<AudioDevice> RenderDevices { get; }
        List<AudioDevice> CaptureDevices { get; }

        void Init();
        void UpdateAudioDeviceList();
        List<AudioProfile> GetAudioProfiles();
        AudioProfile GetActiveAudioProfile();
        AudioProfile GetDefaultAudioProfile();
        /// <summary>
        /// AudioProfile's name and existence getters call these two lookups and treat a null result
        /// as a missing device.
        /// </summary>
        AudioDevice GetRenderDevice(string deviceId);
        AudioDevice GetCaptureDevice(string deviceId);
        AudioDevice GetCurrentCaptureDevice();
        AudioDevice GetCurrentRenderDevice();
        /// <summary>
        /// Each Play method takes a flag that defaults to true, so a call without arguments passes
        /// true.
        /// </summary>
        void PlayDialtone(bool play = true);
        void PlayAnklopfen(bool play = true);
        void PlayAlerting(bool play = true);
        void PlayRingingIntern(bool play = true);
        void PlayRingingExtern(bool play = true);
        void PlayBusy(bool play = true);
        void PlayCongestion(bool play = true);
        /// <summary>
        /// onlyUnmute defaults to false.
        /// </summary>
        bool ToggleMicrophoneMute(bool onlyUnmute = false);
        bool SetRenderVolume(float volume);
        bool SetCaptureVolume(float volume);
        void UpdateDevicesAfterDeviceChange();
        void ActivateDefaultAudioProfile();
        void UpdateRenderDevice();
        void UpdateCaptureDevice();
        void UpdateRingtoneDevice();
        void ActivateDevices();
        void UpdateDefaultCommunicationDevice();

        /// <summary>
        /// Return the device ids from settings for render, capture and ringtone.
        /// </summary>
        string GetSettingsRenderDeviceId();
        string GetSettingsCaptureDeviceId();
        string GetSettingsRingtoneDeviceId();

        bool CheckAudioProfileForDevices(AudioProfile audioProfile);
        void MigrateLegacyAudioProfileSettings();
        void SwitchAudioProfile();
    }
}
