/*
 * Holds the data for a contact details popup: the contact's phone numbers, its presence, its
 * roster subscription and its chat devices. SetContactAsync has to run first. It fills the numbers
 * view, fetches presence through PEPStatusHandler and raises the change notifications the popup
 * binds to. PEPStatusChanged events for the same bare Jid then update the presence in place.
 * LoadDeviceInfoAsync reads the contact's device list over XMPPInterface and replaces Devices with
 * the result.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Data;
using WinClient.Model;
using static QUAROZO.Domain.Models.Others.AppEvents;

namespace WinClient.ViewModel
{
    public class ContactDetailsPopupViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;

        private CollectionView _numbers;
        public CollectionView Numbers { get { return _numbers; } }
        /// <summary>
        /// A plain List sends no change notifications, so _numbers has to be refreshed by hand
        /// after it is filled.
        /// </summary>
        private List<string> _numbersRaw = new List<string>();

        private Kontakt _contact;
        private RosterItem _rosterItem;
        private PresenceInfo _presenceInfo;

        private System.Collections.ObjectModel.ObservableCollection<ChatDevice> _devices = new System.Collections.ObjectModel.ObservableCollection<ChatDevice>();
        public System.Collections.ObjectModel.ObservableCollection<ChatDevice> Devices {  get { return _devices; } }
        public ContactDetailsPopupViewModel(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            _numbers = (CollectionView)CollectionViewSource.GetDefaultView(_numbersRaw);

            _applicationBase.EVENTS.PEPStatusChanged += OnPEPStatusChanged;
        }

        /// <summary>
        /// Reacts only when the sender's bare Jid equals the shown contact's ContactInfo.Jid. A
        /// null or whitespace message is replaced by the default text for the state. With no
        /// presence yet, a new PresenceInfo goes through the setter, which raises the
        /// notifications. Otherwise the fields are changed in place, so both notifications are
        /// raised by hand.
        /// </summary>
        private void OnPEPStatusChanged(Jid from, string message, int state, bool onPhone)
        {
            if (_contact?.ContactInfo != null && from.Bare == _contact.ContactInfo.Jid)
            {
                if (PresenceInfo == null)
                {
                    PresenceInfo = new PresenceInfo()
                    {
                        State = state,
                        Statemessage = (string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message),
                        Jid = from.Bare,
                        ValidUntil = 0
                    };

                }
                else
                {
                    _presenceInfo.State = state;
                    _presenceInfo.Statemessage = (string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message);
                    _presenceInfo.Jid = from.Bare;
                    _presenceInfo.ValidUntil = 0;

                    OnPropertyChanged(nameof(PresenceInfo));
                    OnPropertyChanged(nameof(PresenceMessage));
                }
            }
        }

        /// <summary>
        /// A null contact is ignored and the previous contact stays shown. The numbers list is
        /// always cleared, so a contact without ContactInfo shows no numbers.
        /// </summary>
        public async Task SetContactAsync(Kontakt contact)
        {
            if (contact == null)
            {
                return;
            }
            _contact = contact;

            _numbersRaw.Clear();
            if (_contact?.ContactInfo != null)
            {
                foreach (QUAROZO.Domain.Models.Contacts.ContactNumber number in _contact.ContactInfo.Numbers)
                {
                    _numbersRaw.Add(number.Number);
                }
            }
            // Needed because _numbersRaw is a List and the view cannot see the Clear and Add
            // calls.
            _numbers.Refresh();

            // The PresenceInfo setter already raises PresenceInfo and PresenceMessage once the
            // fetch completes.
            this.PresenceInfo = await PEPStatusHandler.Instance().GetPresenceInfoAsync(contact.Jid);

            OnPropertyChanged(nameof(Contact));
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(JabberID));
            OnPropertyChanged(nameof(PresenceMessage));
            OnPropertyChanged(nameof(PresenceInfo));
        }

        public Kontakt Contact
        {
            get
            {
                return _contact;
            }
            private set
            {
            }
        }

        public RosterItem RosterItem
        {
            get { return _rosterItem; }
            // Subscription and SubscriptionType are derived from _rosterItem, so they are notified
            // together with it.
            set
            {
                _rosterItem = value;
                OnPropertyChanged("RosterItem");
                OnPropertyChanged("Subscription");
                OnPropertyChanged("SubscriptionType");
            }
        }

        public String DisplayName
        {
            get
            {
                return _contact?.DisplayName ?? string.Empty;
            }
        }

        public String JabberID
        {
            get
            {
                return _contact?.Jid?.Bare ?? string.Empty;
            }
        }

        public String Subscription
        {
            get
            {
                if (_rosterItem == null)
                {
                    return string.Empty;
                }
                return QUAROZO.Domain.Services.Messaging.RosterManager.GetTextForSubscriptionType(_rosterItem.SubscriptionType);
            }
        }

        /// <summary>
        /// -1 when no roster item is set; otherwise the roster item's own subscription value.
        /// </summary>
        public int SubscriptionType
        {
            get
            {
                return (_rosterItem?.SubscriptionType ?? -1);
            }
        }

        public PresenceInfo PresenceInfo
        {
            get
            {
                return _presenceInfo;
            }
            set
            {
                _presenceInfo = value;
                OnPropertyChanged("PresenceInfo");
                OnPropertyChanged(nameof(PresenceMessage));
            }
        }

        /// <summary>
        /// Falls back in order: the presence state message, then the contact's PresenceMessage,
        /// then an empty string.
        /// </summary>
        public String PresenceMessage
        {
            get
            {
                if (_presenceInfo?.Statemessage != null)
                {
                    return _presenceInfo.Statemessage;
                }
                if (_contact != null)
                {
                    return _contact.PresenceMessage;
                }
                return string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads the device list for the current contact's Jid. Devices is cleared and refilled
        /// only when the result and its Others list are non-null, so an empty read keeps the
        /// previous devices. Only ArgumentNullException is caught and logged as a warning; any
        /// other exception reaches the caller.
        /// </summary>
        public async Task LoadDeviceInfoAsync()
        {
            try
            {
                var infos = await _applicationBase.XMPPInterface.ReadDeviceListAsync(_contact?.Jid);
                if (infos != null && infos.Others != null)
                {
                    Devices.Clear();
                    foreach (QUAROZO.Domain.Models.Xmpp.DeviceInfo t in infos.Others)
                    {
                        // Each DeviceInfo is turned into a ChatDevice by Utils.CreateChatDevice
                        // before it is added.
                        QUAROZO.Domain.Models.Messaging.ChatDevice key = Utils.CreateChatDevice(t);
                        Devices.Add(key);
                    }
                }
            }
            catch (ArgumentNullException x)
            {
                log.Warn(x.Message);
            }
        }
    }
}
