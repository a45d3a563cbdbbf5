/*
 * Keeps the program's view of Windows audio endpoints and drives call audio from it. It caches
 * render and capture devices from Core Audio and pairs each one with a WinMM index reported by the
 * SIP interface. It chooses the current devices from the default or active audio profile in the
 * settings database, then from stored settings, then from the operating system default, and passes
 * their indices to the SIP interface. It also plays WAV tones through NAudio WaveOut, keyed by
 * fixed ids, on the WPF dispatcher. Device-change paths run under a static semaphore in a fixed
 * order: rebuild the lists, log them, repair name-only settings, recompute the ids, and activate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Audio.Interfaces;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using AudioProfile = QUAROZO.Domain.Models.Audio.AudioProfile;


namespace QUAROZO.Domain.Services.Audio
{
    /// <summary>
    /// Two locks are used: s_mutex guards the device-change and default-profile entry points, and
    /// s_mediaPlayerListLock guards the playback dictionaries. The remaining public methods take
    /// neither lock.
    /// </summary>
    public class AudioDeviceService : IAudioDeviceService
    {
        /// <summary>
        /// Selects which cached list and which Core Audio data flow the private lookup helpers use.
        /// </summary>
        public enum DeviceType
        {
            Render,
            Capture
        }

        private static readonly LoggerService log =
            LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// SemaphoreSlim with a count of one is static and not reentrant. Code that already holds
        /// it calls UpdateDevices or InternalActivateDefaultAudioProfile instead of the public
        /// wrappers, which would wait on it a second time and block forever.
        /// </summary>
        private static SemaphoreSlim s_mutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards both playback dictionaries. A C# lock is reentrant on the same thread, so Play
        /// can call Stop while it holds this lock.
        /// </summary>
        private static readonly object s_mediaPlayerListLock = new();

        /// <summary>
        /// Kept for the endpoint notification registration made in Init; the other methods create
        /// their own enumerators.
        /// </summary>
        private MMDeviceEnumerator _deviceEnum = new MMDeviceEnumerator();

        /// <summary>
        /// Both dictionaries are keyed by the same playback id, and Stop disposes and removes the
        /// WaveOut and the reader for an id together.
        /// </summary>
        private Dictionary<string, WaveOut> _runningWavPlaybacks = new Dictionary<string, WaveOut>();
        private Dictionary<string, WaveFileReader> _runningWavReaders = new Dictionary<string, WaveFileReader>();

        /// <summary>
        /// Each handler is stored next to the MMDevice it is subscribed on, so the next activation
        /// can detach it from that same device before attaching a new one.
        /// </summary>
        private DeviceVolumeNotificationHandler _currentRenderDeviceHandler = null;
        private DeviceVolumeNotificationHandler _currentCaptureDeviceHandler = null;
        private MMDevice _currentRenderDevice = null;
        private MMDevice _currentCaptureDevice = null;
        /// <summary>
        /// The ids last pushed to the SIP interface. ActivateCurrentAudioDevices compares them with
        /// the current ids to skip work that isn't forced.
        /// </summary>
        private string _lastSetRenderDeviceId = null;
        private string _lastSetCaptureDeviceId = null;

        /// <summary>
        /// Each holds a DeviceId from the cached lists or a sentinel:
        /// AudioDevice.DefaultCommunicationDevice for render and capture, AudioDevice.DefaultDevice
        /// for the ringtone. Each is null until the first Calculate call.
        /// </summary>
        private string _currentRenderDeviceId = null;
        private string _currentCaptureDeviceId = null;
        private string _currentRingtoneDeviceId = null;

        private AudioNotificationClient _notificationClient = null;

        /// <summary>
        /// These stay null until UpdateAudioDeviceList runs, so Init must come before any lookup.
        /// They are replaced as a whole on each rebuild, never edited in place.
        /// </summary>
        private List<AudioDevice> _renderDevices = null;
        private List<AudioDevice> _captureDevices = null;

        public string CurrentRenderDeviceId => _currentRenderDeviceId;
        public string CurrentCaptureDeviceId => _currentCaptureDeviceId;
        public string CurrentRingtoneDeviceId => _currentRingtoneDeviceId;

        /// <summary>
        /// Set from the endpoint when the render device is activated and from volume notifications
        /// for that device; capture has no matching properties.
        /// </summary>
        public float CurrentRenderVolume { get; set; }
        public bool CurrentRenderMuted { get; set; }

        /// <summary>
        /// Local mute state, starting unmuted and flipped only by ToggleMicrophoneMute; it is not
        /// read back from the telephony layer.
        /// </summary>
        bool _isMuted = false;

        public AudioDeviceService()
        {
            _applicationBase = ApplicationBaseX.Instance();
        }

        /// <summary>
        /// Registers the endpoint notification client first, then builds and logs the device lists.
        /// </summary>
        public void Init()
        {
            _notificationClient = new AudioNotificationClient(this);
            _deviceEnum.RegisterEndpointNotificationCallback(_notificationClient);
            UpdateAudioDeviceList();
            LogDeviceList();
        }

        public void UpdateAudioDeviceList()
        {
            // Each tuple is (WinMM index, flow, name), as returned by the SIP interface.
            List<Tuple<int, AudioUtils.DeviceFlow, string>> wmmeDevices = _applicationBase.SIPInterface.GetAudioDevices();

            // Without a WinMM list both caches become empty and Core Audio is not queried. Later
            // lookups then return null, and activation logs that no devices were found.
            if (wmmeDevices == null)
            {
                _renderDevices = new List<AudioDevice>();
                _captureDevices = new List<AudioDevice>();
                return;
            }

            _renderDevices = AudioUtils.GetAudioDeviceList(AudioUtils.DeviceFlow.Render);

            // This list is shared by the render and capture loops, so any WinMM index is assigned
            // to at most one device across both lists.
            List<int> usedDeviceIndizes = new List<int>();

            foreach (var d in _renderDevices)
            {
                // WinMM product names hold at most 31 characters, so the friendly name is cut to
                // fit before comparing. A 40-character name is compared by its first 31
                // characters; a 20-character name is compared whole.
                var completeDeviceName = d.FriendlyName.Substring(0, d.FriendlyName.Length > 31 ? 31 : d.FriendlyName.Length);

                foreach (var wmmeDevice in wmmeDevices)
                {
                    // The first unused entry with the same flow and the same truncated name wins.
                    // With two render devices both named "Headset", the first takes the first
                    // matching entry and the second takes the next one. A device with no match
                    // keeps whatever WmmeIndex it was created with.
                    if (!usedDeviceIndizes.Contains(wmmeDevice.Item1) &&
                        wmmeDevice.Item2 == AudioUtils.DeviceFlow.Render &&
                        completeDeviceName == wmmeDevice.Item3)
                    {
                        d.WmmeIndex = wmmeDevice.Item1;
                        usedDeviceIndizes.Add(wmmeDevice.Item1);
                        break;
                    }
                }
            }

            // Capture devices are matched the same way, skipping indices already claimed by render
            // devices.
            _captureDevices = AudioUtils.GetAudioDeviceList(AudioUtils.DeviceFlow.Capture);

            foreach (var d in _captureDevices)
            {
                var completeDeviceName = d.FriendlyName.Substring(0, d.FriendlyName.Length > 31 ? 31 : d.FriendlyName.Length);

                foreach (var wmmeDevice in wmmeDevices)
                {
                    if (!usedDeviceIndizes.Contains(wmmeDevice.Item1) &&
                        wmmeDevice.Item2 == AudioUtils.DeviceFlow.Capture &&
                        completeDeviceName == wmmeDevice.Item3)
                    {
                        d.WmmeIndex = wmmeDevice.Item1;
                        usedDeviceIndizes.Add(wmmeDevice.Item1);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the table query fails or the set is null, and an empty list when there
        /// are no rows.
        /// </summary>
        public List<AudioProfile> GetAudioProfiles()
        {
            List<AudioProfile> profiles = new List<AudioProfile>();

            using (var ctx = new SettingsContext())
            {
                try
                {
                    // The query runs when the loop enumerates the set inside the try, so database
                    // errors reach the catch rather than the caller.
                    var dbProfileList = ctx.AudioProfiles;
                    if (dbProfileList == null)
                    {
                        return null;
                    }

                    foreach (var dbProfile in dbProfileList)
                    {
                        AudioProfile profile = new AudioProfile(dbProfile);
                        profiles.Add(profile);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading audio profiles");
                    return null;
                }
            }

            return profiles;
        }

        public AudioProfile GetActiveAudioProfile()
        {
            using (var ctx = new SettingsContext())
            {
                try
                {
                    // If several rows have Active == 1, FirstOrDefault without ordering returns
                    // whichever row the database yields first. Returns null when there is no match
                    // or the query fails.
                    var profile = ctx.AudioProfiles
                        .Where(s => s.Active == 1)
                        .FirstOrDefault();

                    if (profile != null)
                    {
                        return new AudioProfile(profile);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading active audio profile");
                }
            }

            return null;
        }

        public AudioProfile GetDefaultAudioProfile()
        {
            using (var ctx = new SettingsContext())
            {
                try
                {
                    // Same lookup on IsDefault == 1, with the same null result on no match or
                    // error.
                    var profile = ctx.AudioProfiles
                        .Where(s => s.IsDefault == 1)
                        .FirstOrDefault();

                    if (profile != null)
                    {
                        return new AudioProfile(profile);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading default audio profile");
                }
            }

            return null;
        }

        /// <summary>
        /// Exact DeviceId match in the cached list; returns null when the device is not present.
        /// </summary>
        public AudioDevice GetRenderDevice(string deviceId)
        {
            return _renderDevices.FirstOrDefault(q => q.DeviceId == deviceId);
        }
        
        public AudioDevice GetCaptureDevice(string deviceId)
        {
            return _captureDevices.FirstOrDefault(q => q.DeviceId == deviceId);
        }

        public AudioDevice GetCurrentCaptureDevice()
        {
            // Falls back to the operating system's default communications capture endpoint when
            // the current id is a sentinel, empty or no longer present.
            AudioDevice audioDevice = GetCurrentDevice(DeviceType.Capture);
            if (audioDevice == null)
            {
                audioDevice = GetDefaultCommunicationDevice(DeviceType.Capture);
            }

            return audioDevice;
        }

        public AudioDevice GetCurrentRenderDevice()
        {
            // Same fallback chain as the capture case, using the render list.
            AudioDevice audioDevice = GetCurrentDevice(DeviceType.Render);
            if (audioDevice == null)
            {
                audioDevice = GetDefaultCommunicationDevice(DeviceType.Render);
            }

            return audioDevice;
        }

        /// <summary>
        /// Unlike render and capture, the ringtone falls back to the default multimedia endpoint,
        /// matching its DefaultDevice sentinel.
        /// </summary>
        private AudioDevice GetCurrentRingtoneDevice()
        {
            AudioDevice audioDevice = null;
            
            if (!string.IsNullOrWhiteSpace(_currentRingtoneDeviceId) && _currentRingtoneDeviceId != AudioDevice.DefaultDevice)
            {
                audioDevice = GetDevice(_currentRingtoneDeviceId, DeviceType.Render);
            }
            
            if (audioDevice == null)
            {
                audioDevice = GetDefaultDevice(DeviceType.Render);
            }

            return audioDevice;
        }

        /// <summary>
        /// Returns null for an empty id, for the DefaultCommunicationDevice sentinel and for an id
        /// missing from the cache. Callers use that null to switch to the operating system default.
        /// </summary>
        private AudioDevice GetCurrentDevice(DeviceType type)
        {
            string currentDeviceId = string.Empty;
            if (type == DeviceType.Render)
            {
                currentDeviceId = _currentRenderDeviceId;
            }
            else if (type == DeviceType.Capture)
            {
                currentDeviceId = _currentCaptureDeviceId;
            }
            
            if (!string.IsNullOrWhiteSpace(currentDeviceId) && currentDeviceId != AudioDevice.DefaultCommunicationDevice)
            {
                return GetDevice(currentDeviceId, type);
            }

            return null;
        }
        
        private AudioDevice GetDevice(string deviceId, DeviceType type)
        {
            // An empty or whitespace id returns null before either list is searched.
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                return null;
            }
            
            AudioDevice audioDevice = null;
            
            if (type == DeviceType.Render)
            {
                audioDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == deviceId);
            }
            else if (type == DeviceType.Capture)
            {
                audioDevice = _captureDevices.FirstOrDefault(q => q.DeviceId == deviceId);
            }
            
            return audioDevice;
        }
        
        /// <summary>
        /// Asks Windows for the default endpoint in the Communications role and maps it onto the
        /// cached list. Returns null when that endpoint is not cached or the query throws a
        /// COMException, which is logged.
        /// </summary>
        private AudioDevice GetDefaultCommunicationDevice(DeviceType type)
        {
            AudioDevice audioDevice = null;

            // A fresh enumerator is disposed when the block ends, and the MMDevice is disposed as
            // soon as its ID has been read.
            using (var deviceEnum = new MMDeviceEnumerator())
            {
                try
                {
                    if (type == DeviceType.Render)
                    {
                        using (var device = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications))
                        {
                            audioDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == device.ID);
                        }
                    }
                    else if (type == DeviceType.Capture)
                    {
                        using (var device = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications))
                        {
                            audioDevice = _captureDevices.FirstOrDefault(q => q.DeviceId == device.ID);
                        }
                    }
                }
                catch (COMException exception)
                {
                    log.Error("", exception);
                }
            }

            return audioDevice;
        }
        
        /// <summary>
        /// Same mapping as GetDefaultCommunicationDevice, but for the Multimedia role; in this
        /// class it is reached only from the ringtone fallback.
        /// </summary>
        private AudioDevice GetDefaultDevice(DeviceType type)
        {
            AudioDevice audioDevice = null;
            
            using (var deviceEnum = new MMDeviceEnumerator())
            {
                try
                {
                    if (type == DeviceType.Render)
                    {
                        using (var device = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
                        {
                            audioDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == device.ID);
                        }
                    }
                    else if (type == DeviceType.Capture)
                    {
                        using (var device = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia))
                        {
                            audioDevice = _captureDevices.FirstOrDefault(q => q.DeviceId == device.ID);
                        }
                    }
                }
                catch (COMException exception)
                {
                    log.Error("", exception);
                }
            }

            return audioDevice;
        }

        /// <summary>
        /// Returns new lists, so callers can add or remove entries without touching the cache,
        /// though the AudioDevice objects themselves are shared.
        /// </summary>
        public List<AudioDevice> RenderDevices => new List<AudioDevice>(_renderDevices);
        public List<AudioDevice> CaptureDevices => new List<AudioDevice>(_captureDevices);

        /// <summary>
        /// Opens a WAV file, wraps it in LoopStream and starts a WaveOut under the given id,
        /// replacing any playback already running with that id. Missing files are logged and
        /// ignored. Other failures are logged, not thrown.
        /// </summary>
        private void Play(string filepath, AudioDevice audioDevice, bool loop = false, string id = "")
        {
            if (!File.Exists(filepath))
            {
                // When the path is not found, the call retries once with "Program Files (x86)"
                // replaced by "Program Files" before giving up.
                filepath = filepath.Replace("Program Files (x86)", "Program Files");
                if (!File.Exists(filepath))
                {
                    log.Warn("Unable playing file. File not exists: " + filepath);
                    return;
                }
            }

            lock (s_mediaPlayerListLock)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(filepath))
                    {
                        // Without an id a random GUID is used. Only the tone methods call Play,
                        // and each passes its own fixed id, so they can stop it later.
                        if (string.IsNullOrWhiteSpace(id))
                        {
                            id = Guid.NewGuid().ToString();
                        }

                        // -1 leaves WaveOut on its default device. Otherwise the first WinMM
                        // output whose product name equals the device name truncated to 31
                        // characters is used.
                        int audioDeviceIndex = -1;
                        if (audioDevice != null)
                        {
                            for (int n = 0; n < WaveOut.DeviceCount; n++)
                            {
                                if (WaveOut.GetCapabilities(n).ProductName ==
                                    audioDevice.FriendlyName.Substring(0, audioDevice.FriendlyName.Length > 31 ? 31 : audioDevice.FriendlyName.Length))
                                {
                                    audioDeviceIndex = n;
                                    break;
                                }
                            }
                        }

                        // The reader is opened before any existing playback with the same id is
                        // stopped. If the file cannot be read, the catch logs it and the earlier
                        // playback keeps running.
                        var reader = new WaveFileReader(filepath);
                        var lStream = new LoopStream(reader);

                        WaveOut waveOut;
                        // A running playback with the same id is stopped and released before a new
                        // one is added, so the dictionary holds at most one WaveOut per id.
                        if (_runningWavPlaybacks.ContainsKey(id))
                        {
                            Stop(id);
                        }
                        waveOut = new WaveOut();
                        // Stop has just removed any entry for this id, so Add never meets a
                        // duplicate key here.
                        _runningWavPlaybacks.Add(id, waveOut);
                        _runningWavReaders[id] = reader;

                        if (audioDeviceIndex >= 0)
                        {
                            waveOut.DeviceNumber = audioDeviceIndex;
                        }

                        // If Init or Play throws, the WaveOut stays registered under its id, and a
                        // later Stop still disposes it.
                        waveOut.Init(lStream);
                        waveOut.Play();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Unable playing file: " + filepath, ex);
                }
            }
        }

        /// <summary>
        /// Stopping an id that is not registered does nothing.
        /// </summary>
        private void Stop(string id)
        {
            lock (s_mediaPlayerListLock)
            {
                if (_runningWavPlaybacks.TryGetValue(id, out WaveOut waveOut))
                {
                    waveOut.Stop();
                    waveOut.Dispose();
                    _runningWavPlaybacks.Remove(id);
                }
                if (_runningWavReaders.TryGetValue(id, out WaveFileReader reader))
                {
                    reader.Dispose();
                    _runningWavReaders.Remove(id);
                }
            }
        }

        /// <summary>
        /// Each tone uses a fixed id, so a second play call for the same tone replaces its WaveOut
        /// and stop finds it again. Play and Stop are marshalled to the WPF dispatcher thread.
        /// </summary>
        public void PlayDialtone(bool play = true)
        {
            if (play)
            {
                String dialtone = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Dialtone_DE.wav";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(dialtone, GetCurrentRenderDevice(), true, "13C7DDAC-9377-4B18-9764-6D0BFBCF55E4");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("13C7DDAC-9377-4B18-9764-6D0BFBCF55E4");
                });
            }
        }

        /// <summary>
        /// Same pattern as PlayDialtone with its own file and id; play = false stops only that
        /// playback.
        /// </summary>
        public void PlayAnklopfen(bool play = true)
        {
            if (play)
            {
                String sound_alert = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Anklopfen_DE.wav";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(sound_alert, GetCurrentRenderDevice(), true, "813FF402-DC61-4560-808B-C030A2123C2E");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("813FF402-DC61-4560-808B-C030A2123C2E");
                });
            }
        }

        public void PlayAlerting(bool play = true)
        {
            if (play)
            {
                // In CTI mode the SettingDisableAlertingWhileCTI flag can suppress starting this
                // tone. Stopping is not affected.
                if (_applicationBase.IsCTI)
                {
                    var disable = _applicationBase.Settings.GetBoolValue(typeof(SettingDisableAlertingWhileCTI));
                    if (disable == true)
                    {
                        return;
                    }
                }

                String sound_alert = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Ringing_DE.wav";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(sound_alert, GetCurrentRenderDevice(), true, "8D930392-80D2-4B28-8BB2-B8B2537DA12B");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("8D930392-80D2-4B28-8BB2-B8B2537DA12B");
                });
            }
        }

        /// <summary>
        /// SettingDisableRinging is checked only when starting, so an already running ringtone can
        /// still be stopped. It plays on the ringtone device, not the call render device.
        /// </summary>
        public void PlayRingingIntern(bool play = true)
        {
            if (play)
            {
                var disable = _applicationBase.Settings.GetBoolValue(typeof(SettingDisableRinging));
                if (disable == true)
                {
                    return;
                }

                // A null or blank SettingRingtoneFileIntern falls back to the bundled file under
                // misc\wav.
                String sound_alert = _applicationBase.Settings.GetStringValue(typeof(SettingRingtoneFileIntern)) ?? string.Empty;

                if (string.IsNullOrWhiteSpace(sound_alert))
                {
                    sound_alert = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Klingelton_Teamfon.wav";
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(sound_alert, GetCurrentRingtoneDevice(), true, "EC7672E7-EE0A-4653-B072-10EDB9A553CA");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("EC7672E7-EE0A-4653-B072-10EDB9A553CA");
                });
            }
        }

        /// <summary>
        /// Mirrors PlayRingingIntern but reads SettingRingtoneFileExtern and uses its own id. Both
        /// methods share the SettingDisableRinging switch.
        /// </summary>
        public void PlayRingingExtern(bool play = true)
        {
            if (play)
            {
                var disable = _applicationBase.Settings.GetBoolValue(typeof(SettingDisableRinging));
                if (disable == true)
                {
                    return;
                }

                String sound_alert = _applicationBase.Settings.GetStringValue(typeof(SettingRingtoneFileExtern)) ?? string.Empty;

                if (string.IsNullOrWhiteSpace(sound_alert))
                {
                    sound_alert = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Klingelton_Teamfon.wav";
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(sound_alert, GetCurrentRingtoneDevice(), true, "8248A1CC-7A56-4A2E-B1D0-238E4BE501E4");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("8248A1CC-7A56-4A2E-B1D0-238E4BE501E4");
                });
            }
        }

        /// <summary>
        /// Same play and stop pattern as the other tones, with its own file and id.
        /// </summary>
        public void PlayBusy(bool play = true)
        {
            if (play)
            {
                String busy = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Busy_DE.wav";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(busy, GetCurrentRenderDevice(), true, "3261231B-60DB-4D59-BA19-F47283B46AE4");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("3261231B-60DB-4D59-BA19-F47283B46AE4");
                });
            }
        }

        /// <summary>
        /// Same play and stop pattern as the other tones, with its own file and id.
        /// </summary>
        public void PlayCongestion(bool play = true)
        {
            if (play)
            {
                String congestion = AppDomain.CurrentDomain.BaseDirectory + "misc\\wav\\Congestion_DE.wav";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Play(congestion, GetCurrentRenderDevice(), true, "A9B6D0F2-6B5A-4E4D-A9A9-472FBCE23071");
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Stop("A9B6D0F2-6B5A-4E4D-A9A9-472FBCE23071");
                });
            }
        }

        /// <summary>
        /// Returns the new mute state. For example, muted with onlyUnmute = true becomes unmuted
        /// and returns false. Unmuted with onlyUnmute = true returns false without calling the
        /// telephony layer.
        /// </summary>
        public bool ToggleMicrophoneMute(bool onlyUnmute = false)
        {
            if (onlyUnmute && !_isMuted)
            {
                return false;
            }
            
            _isMuted = !_isMuted;
            _applicationBase.Telephony.MuteAllCalls(_isMuted);
            
            return _isMuted;
        }

        /// <summary>
        /// Sets the endpoint master volume as a scalar in Core Audio's 0.0 to 1.0 range. Returns
        /// false only when no current render device can be resolved. It still returns true when
        /// that device is not among the active endpoints.
        /// </summary>
        public bool SetRenderVolume(float volume)
        {
            var currentDevice = GetCurrentRenderDevice();

            if (currentDevice == null)
            {
                return false;
            }

            // The cache holds AudioDevice entries, not MMDevices, so the active endpoints are
            // enumerated again to reach a writable AudioEndpointVolume for the same id.
            var enumerator = new MMDeviceEnumerator();
            foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                if (currentDevice.DeviceId == device.ID)
                {
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = volume;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Same steps as SetRenderVolume, applied to the current capture device.
        /// </summary>
        public bool SetCaptureVolume(float volume)
        {
            var currentDevice = GetCurrentCaptureDevice();

            if (currentDevice == null)
            {
                return false;
            }

            var enumerator = new MMDeviceEnumerator();
            foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
            {
                if (currentDevice.DeviceId == device.ID)
                {
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = volume;
                }
            }

            return true;
        }

        /// <summary>
        /// Serialised with the other device-change paths through s_mutex. The release sits in
        /// finally, so an exception inside UpdateDevices cannot leave the semaphore taken.
        /// </summary>
        public void UpdateDevicesAfterDeviceChange()
        {
            s_mutex.Wait();

            try
            {
                UpdateDevices();
                // Task.Run raises the list-change event on the thread pool without waiting, so
                // handlers can run after the semaphore is released.
                Task.Run(_applicationBase.EVENTS.RaiseAudioDeviceListChange);
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        /// The order matters. The lists must be rebuilt before repair and id calculation can look
        /// devices up. Repair must fill in missing ids before the calculation compares profiles and
        /// settings by DeviceId.
        /// </summary>
        private void UpdateDevices()
        {
            UpdateAudioDeviceList();
            LogDeviceList();
            RepairAudioDeviceSettings();
            InternalActivateDefaultAudioProfile();
        }

        private void InternalActivateDefaultAudioProfile()
        {
            // The default profile is used only when all three of its devices are present. In that
            // case it is marked active, passed to DeactivateAllAudioProfilesExcept and
            // RaiseCloneUpdate, and the ids are calculated with the default profile forced.
            var newDefault = GetDefaultAudioProfile();
            if (CheckAudioProfileForDevices(newDefault))
            {
                CalculateCurrentDeviceIds(true);
                newDefault.Active = true;
                AudioProfile.DeactivateAllAudioProfilesExcept(newDefault);
                _applicationBase.EVENTS.RaiseCloneUpdate(newDefault, null);
            }
            else
            {
                // Otherwise the ids come from the active profile, then from settings, then from
                // the sentinels.
                CalculateCurrentDeviceIds(false);
            }
            // Activation is forced because a rebuilt list can pair an unchanged DeviceId with a
            // different WMME index.
            ActivateCurrentAudioDevices(true);
        }

        /// <summary>
        /// Public entry that takes s_mutex around the same steps that UpdateDevices runs last.
        /// </summary>
        public void ActivateDefaultAudioProfile()
        {
            s_mutex.Wait();
            try
            {
                InternalActivateDefaultAudioProfile();
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        /// Pushes the resolved WinMM indices to the SIP interface and rebinds the volume
        /// notifications. Unless forced, it runs only when a current render or capture id differs
        /// from the one last set.
        /// </summary>
        private void ActivateCurrentAudioDevices(bool forceUpdatingDevices = false)
        {
            if (forceUpdatingDevices || _currentRenderDeviceId != _lastSetRenderDeviceId || _currentCaptureDeviceId != _lastSetCaptureDeviceId)
            {
                // The ids are recorded before anything is resolved. If the method returns early
                // below, a later unforced call with the same ids does nothing.
                _lastSetRenderDeviceId = _currentRenderDeviceId;
                _lastSetCaptureDeviceId = _currentCaptureDeviceId;

                AudioDevice currentCaptureDevice = GetCurrentDevice(DeviceType.Capture);
                // A device that is missing or has no WMME index is replaced by the default
                // communications endpoint, so a profile device unknown to WinMM still leaves the
                // SIP interface with a usable index.
                int currentCaptureDeviceIndex = currentCaptureDevice?.WmmeIndex ?? -1;
                if (currentCaptureDeviceIndex == -1)
                {
                    currentCaptureDevice = GetDefaultCommunicationDevice(DeviceType.Capture);
                    currentCaptureDeviceIndex = currentCaptureDevice?.WmmeIndex ?? -1;
                }

                AudioDevice currentRenderDevice = GetCurrentDevice(DeviceType.Render);
                int currentRenderDeviceIndex = currentRenderDevice?.WmmeIndex ?? -1;
                if (currentRenderDeviceIndex == -1)
                {
                    currentRenderDevice = GetDefaultCommunicationDevice(DeviceType.Render);
                    currentRenderDeviceIndex = currentRenderDevice?.WmmeIndex ?? -1;
                }

                // Only the case where both sides are missing stops here. When one side is missing,
                // its index is passed as -1.
                if (currentCaptureDevice == null && currentRenderDevice == null)
                {
                    log.Warn("No audio devices found");
                    return;
                }

                log.Debug($"SetAudioDevices - Capture: {currentCaptureDevice?.WmmeIndex}, {currentCaptureDevice?.FriendlyName ?? "No device"}     " +
                           $"Render: {currentRenderDevice?.WmmeIndex}, {currentRenderDevice?.FriendlyName ?? "No device"}");
                _applicationBase.SIPInterface.SetAudioDevices(currentCaptureDeviceIndex, currentRenderDeviceIndex);

                try
                {
                    MMDeviceEnumerator deviceEnum = new MMDeviceEnumerator();
                    // ToList materialises the active endpoints of both flows once, so the loop can
                    // match render and capture against the same snapshot.
                    IEnumerable<MMDevice> devices = deviceEnum.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active).ToList();

                    foreach (var d in devices)
                    {
                        if (currentRenderDevice != null && currentRenderDevice.DeviceId == d.ID)
                        {
                            // The previous handler is detached from the MMDevice it was attached
                            // to. Otherwise the old device would keep raising volume callbacks.
                            if (_currentRenderDeviceHandler != null && _currentRenderDevice != null)
                            {
                                _currentRenderDevice.AudioEndpointVolume.OnVolumeNotification -= _currentRenderDeviceHandler.Handle;
                            }

                            _currentRenderDevice = d;
                            // The handler is built with the cached AudioDevice, so callbacks
                            // report that device's DeviceId and FriendlyName.
                            _currentRenderDeviceHandler = new DeviceVolumeNotificationHandler(currentRenderDevice);
                            _currentRenderDeviceHandler.SetHandleAction((device, data) =>
                            {
                                OnRenderVolumeChanged(device, data);
                            });

                            d.AudioEndpointVolume.OnVolumeNotification += _currentRenderDeviceHandler.Handle;
                            // Only the render side copies the starting volume and mute state into
                            // properties. Both sides raise a volume-change event with the starting
                            // values.
                            CurrentRenderVolume = d.AudioEndpointVolume.MasterVolumeLevelScalar;
                            CurrentRenderMuted = d.AudioEndpointVolume.Mute;
                            _applicationBase.EVENTS.RaiseVolumeChange(d.ID, d.AudioEndpointVolume.MasterVolumeLevelScalar, d.AudioEndpointVolume.Mute);
                        }

                        if (currentCaptureDevice != null && currentCaptureDevice.DeviceId == d.ID)
                        {
                            if (_currentCaptureDeviceHandler != null && _currentCaptureDevice != null)
                            {
                                _currentCaptureDevice.AudioEndpointVolume.OnVolumeNotification -= _currentCaptureDeviceHandler.Handle;
                            }

                            _currentCaptureDevice = d;
                            _currentCaptureDeviceHandler = new DeviceVolumeNotificationHandler(currentCaptureDevice);
                            _currentCaptureDeviceHandler.SetHandleAction((device, data) =>
                            {
                                OnCaptureVolumeChanged(device, data);
                            });

                            d.AudioEndpointVolume.OnVolumeNotification += _currentCaptureDeviceHandler.Handle;
                            _applicationBase.EVENTS.RaiseVolumeChange(d.ID, d.AudioEndpointVolume.MasterVolumeLevelScalar, d.AudioEndpointVolume.Mute);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The properties are updated only when the notifying device is still the current render
        /// device. The log entry and the event are produced for any device.
        /// </summary>
        private void OnRenderVolumeChanged(AudioDevice device, AudioVolumeNotificationData data)
        {
            var currentRenderDevice = GetCurrentRenderDevice();

            if (currentRenderDevice?.DeviceId == device.DeviceId)
            {
                CurrentRenderVolume = data.MasterVolume;
                CurrentRenderMuted = data.Muted;
            }

            log.Debug($"RenderVolumeChanged (Devicename = {device.FriendlyName}): Volume = {Convert.ToString(data.MasterVolume)}, Muted = {Convert.ToString(data.Muted)}");
            _applicationBase.EVENTS.RaiseVolumeChange(device.DeviceId, data.MasterVolume, data.Muted);
        }

        private void OnCaptureVolumeChanged(AudioDevice device, AudioVolumeNotificationData data)
        {
            log.Debug($"CaptureVolumeChanged (Devicename = {device.FriendlyName}): Volume = {Convert.ToString(data.MasterVolume)}, Muted = {Convert.ToString(data.Muted)}");
            _applicationBase.EVENTS.RaiseVolumeChange(device.DeviceId, data.MasterVolume, data.Muted);
        }

        /// <summary>
        /// Each step reads profiles from the database again, so a forced run makes up to six
        /// queries.
        /// </summary>
        private void CalculateCurrentDeviceIds(bool forceDefaultAudioProfile = false)
        {
            CalculateCurrentRenderDeviceId(forceDefaultAudioProfile);
            CalculateCurrentCaptureDeviceId(forceDefaultAudioProfile);
            CalculateCurrentRingtoneDeviceId(forceDefaultAudioProfile);
        }

        /// <summary>
        /// Order: the default profile when forced, else the active profile, then
        /// SettingAudioPlaybackDevice, then the sentinel. When forced with a default profile whose
        /// render device is missing, the active profile is not consulted, and the stored setting
        /// decides.
        /// </summary>
        private void CalculateCurrentRenderDeviceId(bool forceDefaultAudioProfile = false)
        {
            AudioProfile profile = null;
            if (forceDefaultAudioProfile)
            {
                profile = GetDefaultAudioProfile();
            }
            if (profile == null)
            {
                profile = GetActiveAudioProfile();
            }

            if (profile != null)
            {
                var d = _renderDevices.FirstOrDefault(q => q.DeviceId == profile.RenderDeviceId);
                if (d != null)
                {
                    _currentRenderDeviceId = d.DeviceId;
                    return;
                }
            }

            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioPlaybackDevice));
            // A stored device counts only if its DeviceId is in the current render list.
            var settingsDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice != null)
            {
                _currentRenderDeviceId = settingsDevice.DeviceId;
                return;
            }

            // The sentinel makes GetCurrentDevice return null, so callers use the Windows default
            // communications device.
            _currentRenderDeviceId = AudioDevice.DefaultCommunicationDevice;
        }

        /// <summary>
        /// Same precedence as the render case, using the profile's CaptureDeviceId and
        /// SettingAudioRecordingDevice against the capture list.
        /// </summary>
        private void CalculateCurrentCaptureDeviceId(bool forceDefaultAudioProfile = false)
        {
            AudioProfile profile = null;
            if (forceDefaultAudioProfile)
            {
                profile = GetDefaultAudioProfile();
            }
            if (profile == null)
            {
                profile = GetActiveAudioProfile();
            }

            if (profile != null)
            {
                var d = _captureDevices.FirstOrDefault(q => q.DeviceId == profile.CaptureDeviceId);
                if (d != null)
                {
                    _currentCaptureDeviceId = d.DeviceId;
                    return;
                }
            }
            
            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRecordingDevice));
            var settingsDevice = _captureDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice != null)
            {
                _currentCaptureDeviceId = settingsDevice.DeviceId;
                return;
            }

            _currentCaptureDeviceId = AudioDevice.DefaultCommunicationDevice;
        }

        /// <summary>
        /// Same precedence as the render case, using RingtoneDeviceId and
        /// SettingAudioRingtoneDevice. It falls back to the DefaultDevice sentinel, which
        /// GetCurrentRingtoneDevice resolves through the multimedia role.
        /// </summary>
        private void CalculateCurrentRingtoneDeviceId(bool forceDefaultAudioProfile = false)
        {
            AudioProfile profile = null;
            if (forceDefaultAudioProfile)
            {
                profile = GetDefaultAudioProfile();
            }
            if (profile == null)
            {
                profile = GetActiveAudioProfile();
            }

            if (profile != null)
            {
                var d = _renderDevices.FirstOrDefault(q => q.DeviceId == profile.RingtoneDeviceId);
                if (d != null)
                {
                    _currentRingtoneDeviceId = d.DeviceId;
                    return;
                }
            }
            
            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRingtoneDevice));
            var settingsDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice != null)
            {
                _currentRingtoneDeviceId = settingsDevice.DeviceId;
                return;
            }
            
            _currentRingtoneDeviceId = AudioDevice.DefaultDevice;
        }

        /// <summary>
        /// Unforced, so the SIP interface is updated only if the recalculated render id changed.
        /// </summary>
        public void UpdateRenderDevice()
        {
            CalculateCurrentRenderDeviceId(false);
            ActivateCurrentAudioDevices(false);
        }

        public void UpdateCaptureDevice()
        {
            CalculateCurrentCaptureDeviceId(false);
            ActivateCurrentAudioDevices(false);
        }

        /// <summary>
        /// Nothing is activated, because the ringtone device is not passed to the SIP interface. It
        /// is looked up each time a ringtone starts.
        /// </summary>
        public void UpdateRingtoneDevice()
        {
            CalculateCurrentRingtoneDeviceId(false);
        }

        /// <summary>
        /// The list-change event is started on the thread pool before the forced activation, so its
        /// handlers may run while activation is still in progress. This path does not take s_mutex.
        /// </summary>
        public void ActivateDevices()
        {
            CalculateCurrentDeviceIds(false);
            Task.Run(_applicationBase.EVENTS.RaiseAudioDeviceListChange);
            ActivateCurrentAudioDevices(true);
        }

        public void UpdateDefaultCommunicationDevice()
        {
            s_mutex.Wait();
            try
            {
                log.Debug("Default communication device changed");
                // Clears the remembered ids before the full update, which in turn ends in a forced
                // activation.
                _lastSetCaptureDeviceId = null;
                _lastSetRenderDeviceId = null;
                UpdateDevices();
            }
            finally
            {
                s_mutex.Release();
            }
        }

        /// <summary>
        /// Returns the stored device's id only when that device is in the current render list,
        /// otherwise the DefaultCommunicationDevice sentinel.
        /// </summary>
        public string GetSettingsRenderDeviceId()
        {
            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioPlaybackDevice));
            var settingsDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice == null)
            {
                return AudioDevice.DefaultCommunicationDevice;
            }

            return settingsDevice.DeviceId;
        }

        /// <summary>
        /// Same rule as GetSettingsRenderDeviceId, checked against the capture list.
        /// </summary>
        public string GetSettingsCaptureDeviceId()
        {
            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRecordingDevice));
            var settingsDevice = _captureDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice == null)
            {
                return AudioDevice.DefaultCommunicationDevice;
            }

            return settingsDevice.DeviceId;
        }

        /// <summary>
        /// Same rule against the render list, but the fallback is the DefaultDevice sentinel.
        /// </summary>
        public string GetSettingsRingtoneDeviceId()
        {
            var settingsAudioDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRingtoneDevice));
            var settingsDevice = _renderDevices.FirstOrDefault(q => q.DeviceId == settingsAudioDevice?.DeviceId);
            if (settingsDevice == null)
            {
                return AudioDevice.DefaultDevice;
            }

            return settingsDevice.DeviceId;
        }
        
        /// <summary>
        /// True only for a non-null profile whose render and ringtone ids are in the render list
        /// and whose capture id is in the capture list.
        /// </summary>
        public bool CheckAudioProfileForDevices(AudioProfile audioProfile)
        {
            return audioProfile != null &&
                _renderDevices.Exists(q => q.DeviceId == audioProfile.RenderDeviceId) &&
                _captureDevices.Exists(q => q.DeviceId == audioProfile.CaptureDeviceId) &&
                _renderDevices.Exists(q => q.DeviceId == audioProfile.RingtoneDeviceId);
        }

        private void LogDeviceList()
        {
            // Builds one multi-line entry, one CRLF-separated line per device, showing its WMME
            // index and friendly name.
            var allDevicesString = "Current device list";
            allDevicesString += "\r\nRender devices";

            foreach (var renderDevice in _renderDevices)
            {
                allDevicesString += $"\r\n{renderDevice.WmmeIndex}: {renderDevice.FriendlyName}";
            }

            allDevicesString += "\r\nCapture devices";

            foreach (var captureDevice in _captureDevices)
            {
                allDevicesString += $"\r\n{captureDevice.WmmeIndex}: {captureDevice.FriendlyName}";
            }

            log.Info(allDevicesString);
        }
        
        /// <summary>
        /// Reads the legacy audio-profile entries, which name devices rather than giving ids, and
        /// resolves those names against the cached lists. It then empties the legacy profile list.
        /// </summary>
        public void MigrateLegacyAudioProfileSettings()
        {
            string currentAudioProfileName = string.Empty;
            if (LegacySettingsHandler.Instance()._settings.TryGetValue("currentAudioProfile", out var temp))
            {
                // The direct casts throw InvalidCastException if the legacy values are not
                // strings.
                currentAudioProfileName = (string)temp;
            }

            string defaultAudioProfileName = string.Empty;
            if (LegacySettingsHandler.Instance()._settings.TryGetValue("defaultAudioProfile", out temp))
            {
                defaultAudioProfileName = (string)temp;
            }

            foreach (var setting in LegacySettingsHandler.Instance()._audioProfileSettings)
            {
                // The two reserved names feed the global device settings instead of creating a
                // profile.
                if (setting.Name == "**Standard_Audio_Profile_Name**" ||
                    setting.Name == "**Temporary_Audio_Profile_Name**")
                {
                    var oldSettingsRenderDevice = GetAudioRenderDeviceByName(setting.AudioPlayingDevice);
                    if (oldSettingsRenderDevice != null)
                    {
                        _applicationBase.Settings.SetValue(typeof(SettingAudioPlaybackDevice), oldSettingsRenderDevice);
                    }
                    else
                    {
                        // When the legacy playback device is not present, a name-only AudioDevice
                        // is stored. RepairAudioDeviceSettings later turns it into a full device
                        // once a device with that name appears.
                        _applicationBase.Settings.SetValue(typeof(SettingAudioPlaybackDevice), new AudioDevice { FriendlyName = setting.AudioPlayingDevice });
                    }

                    var oldSettingsCaptureDevice = GetAudioCaptureDeviceByName(setting.AudioRecordingDevice);
                    if (oldSettingsCaptureDevice != null)
                    {
                        _applicationBase.Settings.SetValue(typeof(SettingAudioRecordingDevice), oldSettingsCaptureDevice);
                    }

                    var oldSettingsRingtoneDevice = GetAudioRenderDeviceByName(setting.RingtonePlayingDevice);
                    if (oldSettingsRingtoneDevice != null)
                    {
                        _applicationBase.Settings.SetValue(typeof(SettingAudioRingtoneDevice), oldSettingsRingtoneDevice);
                    }

                    continue;
                }


                // Active and IsDefault come from comparing the name with the legacy current and
                // default profile names.
                var profile = new AudioProfile()
                {
                    Name = setting.Name,
                    Active = setting.Name == currentAudioProfileName,
                    IsDefault = setting.Name == defaultAudioProfileName
                };

                var renderDevice = GetAudioRenderDeviceByName(setting.AudioPlayingDevice);
                if (renderDevice != null)
                {
                    // The id, name and volume are copied only when the named device exists.
                    // Otherwise only the legacy name is kept for later repair by name.
                    profile.RenderDeviceId = renderDevice.DeviceId;
                    profile.RenderDeviceName = renderDevice.FriendlyName;
                    profile.RenderVolume = setting.PlayingVolume;
                }
                else
                {
                    profile.RenderDeviceName = setting.AudioPlayingDevice;
                }

                var captureDevice = GetAudioCaptureDeviceByName(setting.AudioRecordingDevice);
                if (captureDevice != null)
                {
                    profile.CaptureDeviceId = captureDevice.DeviceId;
                    profile.CaptureDeviceName = captureDevice.FriendlyName;
                    profile.CaptureVolume = setting.RecordingVolume;
                }
                else
                {
                    profile.CaptureDeviceName = setting.AudioRecordingDevice;
                }

                var ringtoneDevice = GetAudioRenderDeviceByName(setting.RingtonePlayingDevice);
                if (ringtoneDevice != null)
                {
                    profile.RingtoneDeviceId = ringtoneDevice.DeviceId;
                    profile.RingtoneDeviceName = ringtoneDevice.FriendlyName;
                    profile.RingtoneVolume = setting.RingtoneVolume;
                }
                else
                {
                    profile.RingtoneDeviceName = setting.RingtonePlayingDevice;
                }
            }

            // The legacy profile list is cleared, so the entries are processed once for each list
            // loaded.
            LegacySettingsHandler.Instance()._audioProfileSettings.Clear();
        }

        /// <summary>
        /// Exact FriendlyName match, first hit on duplicates; unlike the WinMM matching, there is
        /// no truncation.
        /// </summary>
        private AudioDevice GetAudioRenderDeviceByName(string name)
        {
            return _renderDevices.FirstOrDefault(q => q.FriendlyName == name);
        }
        
        private AudioDevice GetAudioCaptureDeviceByName(string name)
        {
            return _captureDevices.FirstOrDefault(q => q.FriendlyName == name);
        }

        /// <summary>
        /// Stored settings and profiles that have a device name but no id get the id of the cached
        /// device with that exact name. Entries whose name is not present are left unchanged.
        /// </summary>
        private void RepairAudioDeviceSettings()
        {
            var settingsRenderDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioPlaybackDevice));
            if (settingsRenderDevice != null && string.IsNullOrWhiteSpace(settingsRenderDevice.DeviceId))
            {
                settingsRenderDevice = GetAudioRenderDeviceByName(settingsRenderDevice.FriendlyName);
                if (settingsRenderDevice != null)
                {
                    _applicationBase.Settings.SetValue(typeof(SettingAudioPlaybackDevice), settingsRenderDevice);
                }
            }
            
            var settingsCaptureDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRecordingDevice));
            if (settingsCaptureDevice != null && string.IsNullOrWhiteSpace(settingsCaptureDevice.DeviceId))
            {
                settingsCaptureDevice = GetAudioCaptureDeviceByName(settingsCaptureDevice.FriendlyName);
                if (settingsCaptureDevice != null)
                {
                    _applicationBase.Settings.SetValue(typeof(SettingAudioRecordingDevice), settingsCaptureDevice);
                }
            }
            
            var settingsRingtoneDevice = (AudioDevice)_applicationBase.Settings.GetValue(typeof(SettingAudioRingtoneDevice));
            if (settingsRingtoneDevice != null && string.IsNullOrWhiteSpace(settingsRingtoneDevice.DeviceId))
            {
                settingsRingtoneDevice = GetAudioRenderDeviceByName(settingsRingtoneDevice.FriendlyName);
                if (settingsRingtoneDevice != null)
                {
                    _applicationBase.Settings.SetValue(typeof(SettingAudioRingtoneDevice), settingsRingtoneDevice);
                }
            }

            // A null result from GetAudioProfiles skips the profile repair.
            var profiles = GetAudioProfiles();
            if (profiles != null)
            {
                foreach (var profile in profiles)
                {
                    if (string.IsNullOrWhiteSpace(profile.RenderDeviceId))
                    {
                        var renderDevice = GetAudioRenderDeviceByName(profile.RenderDeviceName);
                        if (renderDevice != null)
                        {
                            profile.RenderDeviceId = renderDevice.DeviceId;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(profile.CaptureDeviceId))
                    {
                        var captureDevice = GetAudioCaptureDeviceByName(profile.CaptureDeviceName);
                        if (captureDevice != null)
                        {
                            profile.CaptureDeviceId = captureDevice.DeviceId;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(profile.RingtoneDeviceId))
                    {
                        var ringtoneDevice = GetAudioRenderDeviceByName(profile.RingtoneDeviceName);
                        if (ringtoneDevice != null)
                        {
                            profile.RingtoneDeviceId = ringtoneDevice.DeviceId;
                        }
                    }
                    // RaiseCloneUpdate is called for every profile, whether or not an id was
                    // filled in.
                    _applicationBase.EVENTS.RaiseCloneUpdate(profile, null);
                }
            }
        }

        /// <summary>
        /// Activates the next profile after the active one whose devices are all present, wrapping
        /// around, and then calls ActivateDevices. When there is no active profile, it takes the
        /// first eligible profile. If nothing is eligible, nothing changes.
        /// </summary>
        public void SwitchAudioProfile()
        {
            var profiles = GetAudioProfiles();
            if (profiles != null)
            {
                // The list is appended to itself to provide the wrap-around. For profiles A, B and
                // C with C active, the loop sees A B C A B C, sets takeNext after the first C and
                // then checks A. If only C is eligible, the second C is reactivated.
                profiles.AddRange(profiles);

                var activeProfile = GetActiveAudioProfile();
                bool takeNext = false;
                foreach (var profile in profiles)
                {
                    if (activeProfile == null)
                    {
                        if (CheckAudioProfileForDevices(profile))
                        {
                            profile.Active = true;
                            AudioProfile.DeactivateAllAudioProfilesExcept(profile);
                            _applicationBase.EVENTS.RaiseCloneUpdate(profile, null);
                            ActivateDevices();
                            return;
                        }
                    }
                    else
                    {
                        if (!takeNext)
                        {
                            // Profiles are matched by Id, because GetActiveAudioProfile returns a
                            // separate object.
                            if (profile.Id == activeProfile.Id)
                            {
                                takeNext = true;
                            }
                        }
                        else
                        {
                            if (CheckAudioProfileForDevices(profile))
                            {
                                profile.Active = true;
                                AudioProfile.DeactivateAllAudioProfilesExcept(profile);
                                _applicationBase.EVENTS.RaiseCloneUpdate(profile, null);
                                ActivateDevices();
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
