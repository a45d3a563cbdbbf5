/*
 * Backs the messaging settings page. Initialize reads the presence-related settings: the status
 * applied on start and on close, idle and screen-lock auto-away with their messages, and the
 * automatic on-phone status. It also takes up to five default presence messages from the presence
 * handler. Most string and number properties follow one pattern: they store the field, raise
 * PropertyChanged, then write the value to the settings store, while the Setting-typed properties
 * are handed out as loaded. The five default messages are saved together as one Base64-encoded
 * JSON array whenever any of them changes. LoadDeviceInfo and RemoveDevice maintain a separate
 * observable list of the user's other chat devices plus the local one, read asynchronously from
 * the XMPP interface.
 */
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Xmpp;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Text;

namespace WinClient.ViewModel.Settings
{
    public class MessagingViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The numeric values match what is stored in SettingStatusOnCloseStatus. Any stored value
        /// other than 2 or 3 leaves both StatusOnCloseStatus flags false.
        /// </summary>
        private enum StatusOnCloseStates
        {
            Unknown = 0,
            Away = 2,
            Dnd = 3,
        }

        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;
        public string _cachedPepDefaultMessage1;

        private Setting _autoOnPhone;
        private Setting _idleAutoAway;
        private Setting _idleAutoAwayMessageSetting;
        private string _idleAutoAwayMessage;
        private Setting _statusOnClose;
        private Setting _statusOnCloseStatusSetting;
        private StatusOnCloseStates _statusOnCloseStatus;
        private Setting _statusOnCloseMessageSetting;
        private string _statusOnCloseMessage;
        private Setting _showAppClosePepStateMessage;
        private Setting _statusOnStart;
        private Setting _statusOnStartMessageSetting;
        private string _statusOnStartMessage;
        private Setting _idleAutoAwayTimeSetting;
        private int _idleAutoAwayTime;
        private Setting _screenlockAutoAway;
        private Setting _screenlockAutoAwayMessageSetting;
        private string _screenlockAutoAwayMessage;

        /// <summary>
        /// The collection is created once and afterwards only cleared and refilled, so bindings to
        /// Devices keep the same instance.
        /// </summary>
        private ObservableCollection<ChatDevice> _devices = new ObservableCollection<ChatDevice>();
        private ChatDevice _ownDevice;
        private Setting _imPepDefaultMessagesSetting;
        private string _pepDefaultMessage1;
        private string _pepDefaultMessage2;
        private string _pepDefaultMessage3;
        private string _pepDefaultMessage4;
        private string _pepDefaultMessage5;

        public MessagingViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            //Messaging startup
            _statusOnClose = _applicationBase.Settings.GetSetting(typeof(SettingStatusOnClose));

            // A missing close status falls back to Unknown, so neither Away nor Dnd is selected.
            _statusOnCloseStatus = (StatusOnCloseStates)(_applicationBase.Settings.GetIntValue(typeof(SettingStatusOnCloseStatus)) ?? (int)StatusOnCloseStates.Unknown);
            _statusOnCloseStatusSetting = _applicationBase.Settings.GetSetting(typeof(SettingStatusOnCloseStatus));
            // A missing message becomes an empty string rather than null. The start, idle and
            // screen-lock messages below follow the same rule.
            _statusOnCloseMessage = _applicationBase.Settings.GetStringValue(typeof(SettingStatusOnCloseMessage)) ?? string.Empty;
            _statusOnCloseMessageSetting = _applicationBase.Settings.GetSetting(typeof(SettingStatusOnCloseMessage));
            _showAppClosePepStateMessage = _applicationBase.Settings.GetSetting(typeof(SettingShowAppClosePepStateMessage));

            _statusOnStart = _applicationBase.Settings.GetSetting(typeof(SettingStatusOnStart));
            _statusOnStartMessage = _applicationBase.Settings.GetStringValue(typeof(SettingStatusOnStartMessage)) ?? string.Empty;
            _statusOnStartMessageSetting = _applicationBase.Settings.GetSetting(typeof(SettingStatusOnStartMessage));

            _autoOnPhone = _applicationBase.Settings.GetSetting(typeof(SettingAutoOnPhone));

            _idleAutoAway = _applicationBase.Settings.GetSetting(typeof(SettingIdleAutoAway));
            // A missing idle time defaults to 1.
            _idleAutoAwayTime = _applicationBase.Settings.GetIntValue(typeof(SettingIdleAutoAwayTime)) ?? 1;
            _idleAutoAwayTimeSetting = _applicationBase.Settings.GetSetting(typeof(SettingIdleAutoAwayTime));
            _idleAutoAwayMessage = _applicationBase.Settings.GetStringValue(typeof(SettingIdleAutoAwayMessage)) ?? string.Empty;
            _idleAutoAwayMessageSetting = _applicationBase.Settings.GetSetting(typeof(SettingIdleAutoAwayMessage));

            _screenlockAutoAway = _applicationBase.Settings.GetSetting(typeof(SettingScreenlockAutoAway));
            _screenlockAutoAwayMessage = _applicationBase.Settings.GetStringValue(typeof(SettingScreenlockAutoAwayMessage)) ?? string.Empty;
            _screenlockAutoAwayMessageSetting = _applicationBase.Settings.GetSetting(typeof(SettingScreenlockAutoAwayMessage));


            //Messaging SFB PEP
            _imPepDefaultMessagesSetting = _applicationBase.Settings.GetSetting(typeof(SettingPepDefaultMessages));
            // Only the first five entries are copied and any further entries are ignored. Slots
            // beyond the list's length, or all slots when the list is null, keep their current
            // value.
            var pepMessages = _applicationBase.PresenceHandler.GetPepMessages();
            if (pepMessages != null)
            {
                if (pepMessages.Count >= 1)
                {
                    _pepDefaultMessage1 = pepMessages[0];
                }
                if (pepMessages.Count >= 2)
                {
                    _pepDefaultMessage2 = pepMessages[1];
                }
                if (pepMessages.Count >= 3)
                {
                    _pepDefaultMessage3 = pepMessages[2];
                }
                if (pepMessages.Count >= 4)
                {
                    _pepDefaultMessage4 = pepMessages[3];
                }
                if (pepMessages.Count >= 5)
                {
                    _pepDefaultMessage5 = pepMessages[4];
                }
            }
        }

        public async System.Threading.Tasks.Task LoadDeviceInfo()
        {
            // The list is cleared before the await, so it stays empty while the read is in
            // progress. It also stays empty if the read returns null.
            _devices.Clear();
            DeviceInfos deviceInfos = await _applicationBase.XMPPInterface.ReadOwnDeviceListAsync();
            if (deviceInfos != null)
            {
                if (deviceInfos.Others != null)
                {
                    foreach (DeviceInfo linfo in deviceInfos.Others)
                    {
                        ChatDevice cdev = Utils.CreateChatDevice(linfo);
                        // Devices returns _devices, so each converted entry lands in the same
                        // collection that was just cleared.
                        Devices.Add(cdev);
                    }
                }

                // OwnDevice is set even when Others is null, and its setter raises the
                // notification. When deviceInfos is null, the previous OwnDevice is kept.
                OwnDevice = Utils.CreateChatDevice(deviceInfos.Local);
            }
        }

        /// <summary>
        /// Removes only the first device whose Id equals deviceId. An unknown id changes nothing.
        /// </summary>
        public void RemoveDevice(string deviceId)
        {
            foreach (ChatDevice cdev in _devices)
            {
                if (cdev.Id == deviceId)
                {
                    _devices.Remove(cdev);
                    // Leaving the loop right after Remove is required. Continuing to enumerate an
                    // ObservableCollection after modifying it throws InvalidOperationException.
                    break;
                }
            }
        }

        public ObservableCollection<ChatDevice> Devices => _devices;

        public Setting AutoOnPhone => _autoOnPhone;

        public Setting IdleAutoAway => _idleAutoAway;
        public Setting IdleAutoAwayMessageSetting => _idleAutoAwayMessageSetting;
        public string IdleAutoAwayMessage
        {
            get => _idleAutoAwayMessage;
            set
            {
                _idleAutoAwayMessage = value;
                OnPropertyChanged("IdleAutoAwayMessage");
                _applicationBase.Settings.SetValue(typeof(SettingIdleAutoAwayMessage), value);
            }
        }

        public Setting StatusOnClose => _statusOnClose;
        public Setting StatusOnCloseStatusSetting => _statusOnCloseStatusSetting;
        /// <summary>
        /// This is one of two exclusive options. Only a true assignment has an effect: it stores
        /// Away as its integer value 2, and assigning false is ignored. The choice therefore moves
        /// only when the other option is set to true. Only this property's name is raised, not
        /// StatusOnCloseStatusDnd.
        /// </summary>
        public bool StatusOnCloseStatusAway
        {
            get => _statusOnCloseStatus == StatusOnCloseStates.Away;
            set
            {
                if (value)
                {
                    _statusOnCloseStatus = StatusOnCloseStates.Away;
                    OnPropertyChanged("StatusOnCloseStatusAway");
                    _applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseStatus), (int)_statusOnCloseStatus);
                }
            }
        }
        /// <summary>
        /// Mirrors StatusOnCloseStatusAway for Dnd, which is stored as 3.
        /// </summary>
        public bool StatusOnCloseStatusDnd
        {
            get => _statusOnCloseStatus == StatusOnCloseStates.Dnd;
            set
            {
                if (value)
                {
                    _statusOnCloseStatus = StatusOnCloseStates.Dnd;
                    OnPropertyChanged("StatusOnCloseStatusDnd");
                    _applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseStatus), (int)_statusOnCloseStatus);
                }
            }
        }
        public Setting StatusOnCloseMessageSetting => _statusOnCloseMessageSetting;
        public string StatusOnCloseMessage
        {
            get => _statusOnCloseMessage;
            set
            {
                _statusOnCloseMessage = value;
                OnPropertyChanged("StatusOnCloseMessage");
                _applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseMessage), value);
            }
        }
        public Setting ShowAppClosePepStateMessage => _showAppClosePepStateMessage;

        public Setting StatusOnStart => _statusOnStart;
        public Setting StatusOnStartMessageSetting => _statusOnStartMessageSetting;
        public string StatusOnStartMessage
        {
            get => _statusOnStartMessage;
            set
            {
                _statusOnStartMessage = value;
                OnPropertyChanged("StatusOnStartMessage");
                _applicationBase.Settings.SetValue(typeof(SettingStatusOnStartMessage), value);
            }
        }

        public Setting IdleAutoAwayTimeSetting => _idleAutoAwayTimeSetting;
        public int IdleAutoAwayTime
        {
            get => _idleAutoAwayTime; 
            set 
            { 
                _idleAutoAwayTime = value; 
                OnPropertyChanged("IdleAutoAwayTime");
                _applicationBase.Settings.SetValue(typeof(SettingIdleAutoAwayTime), value);
            }
        }
        public Setting ScreenlockAutoAway => _screenlockAutoAway;
        public Setting ScreenlockAutoAwayMessageSetting => _screenlockAutoAwayMessageSetting;
        public string ScreenlockAutoAwayMessage
        {
            get => _screenlockAutoAwayMessage;
            set
            {
                _screenlockAutoAwayMessage = value;
                OnPropertyChanged("ScreenlockAutoAwayMessage");
                _applicationBase.Settings.SetValue(typeof(SettingScreenlockAutoAwayMessage), value);
            }
        }

        /// <summary>
        /// This value is not written to the settings store. It reflects the last successful
        /// LoadDeviceInfo or a direct assignment.
        /// </summary>
        public ChatDevice OwnDevice
        {
            get => _ownDevice;
            set
            {
                _ownDevice = value;
                OnPropertyChanged("OwnDevice");
            }
        }

        public Setting ImPepDefaultMessagesSetting => _imPepDefaultMessagesSetting;
        /// <summary>
        /// Each of the five message setters rewrites the whole setting through
        /// UpdatePepDefaultMessagesSetting, not just its own slot.
        /// </summary>
        public string PepDefaultMessage1
        {
            get => _pepDefaultMessage1;
            set
            {
                _pepDefaultMessage1 = value;
                OnPropertyChanged("PepDefaultMessage1");
                UpdatePepDefaultMessagesSetting();
            }
        }
        public string PepDefaultMessage2
        {
            get => _pepDefaultMessage2;
            set
            {
                _pepDefaultMessage2 = value;
                OnPropertyChanged("PepDefaultMessage2");
                UpdatePepDefaultMessagesSetting();
            }
        }
        public string PepDefaultMessage3
        {
            get => _pepDefaultMessage3;
            set
            {
                _pepDefaultMessage3 = value;
                OnPropertyChanged("PepDefaultMessage3");
                UpdatePepDefaultMessagesSetting();
            }
        }
        public string PepDefaultMessage4
        {
            get => _pepDefaultMessage4;
            set
            {
                _pepDefaultMessage4 = value;
                OnPropertyChanged("PepDefaultMessage4");
                UpdatePepDefaultMessagesSetting();
            }
        }
        public string PepDefaultMessage5
        {
            get => _pepDefaultMessage5;
            set
            {
                _pepDefaultMessage5 = value;
                OnPropertyChanged("PepDefaultMessage5");
                UpdatePepDefaultMessagesSetting();
            }
        }

        /// <summary>
        /// Builds a fixed five-element list with null slots turned into empty strings and
        /// serializes it to a JSON array. It then encodes that array as UTF-8 bytes and stores the
        /// Base64 text. For example, message 1 set to "Lunch" with the rest unset gives the JSON
        /// ["Lunch","","","",""] before encoding.
        /// </summary>
        private void UpdatePepDefaultMessagesSetting()
        {
            List<string> pepMessages = new List<string>();
            pepMessages.Add(_pepDefaultMessage1 ?? String.Empty);
            pepMessages.Add(_pepDefaultMessage2 ?? String.Empty);
            pepMessages.Add(_pepDefaultMessage3 ?? String.Empty);
            pepMessages.Add(_pepDefaultMessage4 ?? String.Empty);
            pepMessages.Add(_pepDefaultMessage5 ?? String.Empty);
            string json = JsonConvert.SerializeObject(pepMessages);
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            _applicationBase.Settings.SetValue(typeof(SettingPepDefaultMessages), base64);
        }

        //###########################################################################################

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This method is public, so code outside the class can raise a change notification for any
        /// property name.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
