/*
 * Receives Windows Core Audio endpoint notifications and forwards them to an AudioDeviceService. A
 * default-device change triggers UpdateDefaultCommunicationDevice after a 200 ms delay. Device
 * state changes are debounced: each one, after a 100 ms delay, restarts a one-shot 1 s timer, and
 * only when that timer fires does UpdateDevicesAfterDeviceChange run. Added, removed and property
 * notifications take no action apart from console output.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Services.Audio
{
    // Interface-Implementierung für MMNotificationClient
    internal class AudioNotificationClient : IMMNotificationClient
    {
        private AudioDeviceService _audioManager;
        private Timer _timer;

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void OnDefaultDeviceChanged(DataFlow dataFlow, Role deviceRole, string defaultDeviceId)
        {
            // The update runs on a thread-pool continuation after the delay instead of inside the
            // notification callback.
            Task.Delay(TimeSpan.FromMilliseconds(200)).ContinueWith(delegate
            {
                _audioManager.UpdateDefaultCommunicationDevice();
            }).ConfigureAwait(false);
        }
        public void OnDeviceAdded(string deviceId)
        {
        }

        public void OnDeviceRemoved(string deviceId)
        {
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // The delay moves the handling off the notification callback before the debounce timer
            // is touched.
            Task.Delay(TimeSpan.FromMilliseconds(100)).ContinueWith(delegate
            {
                HandleDeviceChange(deviceId, newState);
            }).ConfigureAwait(false);
        }

        private void HandleDeviceChange(string deviceId, DeviceState newState)
        {
            if (newState != DeviceState.Active)
            {
                log.Debug("Audio-Device removed"); // Device removed
            }
            if (newState == DeviceState.Active)
            {
                log.Debug("Audio-Device added"); // Device added
            }

            // Starten oder Reset des Timers, der nach 1 Sekunde DeviceChanged aufruft
            if (_timer == null)
            {
                // Example: three state changes 300 ms apart push the due time back each time, so
                // DeviceChanged runs once, 1 s after the last change. Timeout.Infinite keeps the
                // timer from repeating.
                _timer = new Timer(DeviceChanged, null, 1000, Timeout.Infinite);
                
            }
            else
            {
                _timer.Change(1000, Timeout.Infinite);
            }
        }
        /// <summary>
        /// Runs on a timer thread-pool thread, not on the thread that reported the change.
        /// </summary>
        private void DeviceChanged(Object o)
        {
            _audioManager.UpdateDevicesAfterDeviceChange();
        }

        public AudioNotificationClient(AudioDeviceService audioManager)
        {
            _audioManager = audioManager;
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
        {
            // Only writes the changed property key to the console.
            Console.WriteLine("OnPropertyValueChanged: formatId --> {0}  propertyId --> {1}", propertyKey.formatId.ToString(), propertyKey.propertyId.ToString());
        }
    }
}
