/*
 * Binds one AudioDevice to a replaceable callback, so a volume notification can be forwarded
 * together with the device it belongs to. Until SetHandleAction is called, Handle does nothing,
 * and a later call replaces the earlier action.
 */
using NAudio.CoreAudioApi;
using QUAROZO.Domain.Models.Audio;
using System;

namespace QUAROZO.Domain.Services.Audio
{
    public class DeviceVolumeNotificationHandler
    {
        private readonly AudioDevice _device;
        private Action<AudioDevice, AudioVolumeNotificationData> _handleAction = null;

        public DeviceVolumeNotificationHandler(AudioDevice device)
        {
            _device = device;
        }

        public void Handle(AudioVolumeNotificationData data)
        {
            _handleAction?.Invoke(_device, data);
        }

        public void SetHandleAction(Action<AudioDevice, AudioVolumeNotificationData> action)
        {
            _handleAction = action;
        }
    }
}
