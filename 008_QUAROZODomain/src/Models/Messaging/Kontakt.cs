using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using QUAROZO.Domain.Models.Contacts;
using System.Windows.Media;
using log4net;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;


namespace QUAROZO.Domain.Models.Messaging
{
    /// <summary>
    /// Contact in the chat list, combining address-book data, the JID, presence and the unread
    /// count for display.
    /// </summary>
    public class Kontakt : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether this instance is already opened.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is already opened; otherwise, <c>false</c>.
        /// </value>
        public bool AlreadyOpened
        {
            get;
            set;
        }

        private ContactNextGeneration _contactInfo;
        private Jid _jid;
        private PresenceInfo _presenceInfo;
        private DateTime _lastChatTime;
        private int _ordinal;
        private int _unreadMessageCount;
        private string _name;
        public StateType _state;
        private ImageSource _avatarImage;

        /// <summary>
        /// Loads presence in the background each time a non-null JID is set.
        /// </summary>
        private BackgroundWorker _presenceInfoBackgroundWorker = new BackgroundWorker();

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Kontakt()
        {
            this._lastChatTime = DateTime.Now;
            this._state = StateType.Inactive;
            this.AlreadyOpened = false;

            // An async void handler: the worker counts as finished at the first await, so IsBusy
            // can be false while the fetch is still running.
            _presenceInfoBackgroundWorker.DoWork += async (o, e) =>
            {
                this.PresenceInfo = await PEPStatusHandler.Instance().GetPresenceInfoAsync(this._jid);
            };

            // Subscribes to application-wide events without ever unsubscribing, so the application
            // events keep every Kontakt alive.
            ApplicationBaseX.Instance().EVENTS.ContactRepositoryChanged += new EventHandler(OnContactRepositoryChanged);
            ApplicationBaseX.Instance().EVENTS.PEPStatusChanged += new AppEvents.PEPStatusChangedEventHandler(OnPEPStatusChanged);
        }

        public ContactNextGeneration ContactInfo
        {
            get
            {
                return this._contactInfo;
            }
            set
            {
                this._contactInfo = value;
                this.OnPropertyChanged("ContactInfo");
                this.OnPropertyChanged("DisplayName");
            }
        }

        public Jid Jid
        {
            get
            {
                return this._jid;
            }
        }

        public void SetJid(Jid jid)
        {
            this._jid = jid;
            this.OnPropertyChanged("Jid");

            if (jid != null)
            {
                // RunWorkerAsync throws InvalidOperationException when the worker is still busy,
                // so setting the JID twice in quick succession can fail.
                _presenceInfoBackgroundWorker.RunWorkerAsync();
            }
        }

        public PresenceInfo PresenceInfo
        {
            get
            {
                return this._presenceInfo;
            }
            set
            {
                this._presenceInfo = value;

                this.OnPropertyChanged("PresenceInfo");
                this.OnPropertyChanged("PresenceMessage");
            }
        }

        public string Info
        {
            get
            {

                // Contacts from the user's own company show the number without the five-character
                // prefix; all others show the full username.
                return ((!Utils.IsFromMyCompany(Jid) ? Jid?.Username ?? string.Empty : Jid?.User ?? string.Empty) + "\n" + this.PresenceMessage);
            }
        }

        public string PresenceMessage
        {
            get
            {
                return _presenceInfo?.Statemessage ?? string.Empty;
            }
        }

        public DateTime LastChatTime
        {
            get
            {
                return this._lastChatTime;
            }
            set
            {
                _lastChatTime = value;
                OnPropertyChanged("LastChatTime");
            }
        }

        public int Ordinal
        {
            get
            {
                return _ordinal;
            }
            set
            {
                _ordinal = value;
                OnPropertyChanged("Ordinal");
            }
        }

        public int UnreadMessageCount
        {
            get
            {
                return _unreadMessageCount;
            }
            set
            {
                _unreadMessageCount = value;
                OnPropertyChanged("UnreadMessageCount");
            }
        }

        public string DisplayName
        {
            get
            {
                string result = string.Empty;

                if (this._contactInfo != null)
                {
                    // Prefers the person's name, then the address-book JID, then the bare JID of
                    // this contact.
                    if (!string.IsNullOrWhiteSpace(this._contactInfo.Firstname) || !string.IsNullOrWhiteSpace(this._contactInfo.Lastname))
                    {
                        result = Formatter.FormatFirstLastNameWithSpace(this._contactInfo.Firstname, this._contactInfo.Lastname);
                    }
                    else
                    {
                        result = this._contactInfo.Jid ?? string.Empty;
                    }
                }

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = this._jid?.Bare ?? string.Empty;
                }
                return result;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public Kontakt.StateType State
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }

        public string Telefonnummer
        {
            get
            {
                if (_jid == null) return string.Empty;

                // A phone number is derived only for JIDs on the user's own XMPP server whose
                // username is longer than the five-character prefix.
                if (_jid.Server == ApplicationBaseX.Instance().MyXmppServer && _jid.Username.Length > 5)
                {
                    return _jid.Username.Substring(5, _jid.Username.Length - 5);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public ImageSource AvatarImage
        {
            get
            {
                return this._avatarImage;
            }
            set
            {
                this._avatarImage = value;
                this.OnPropertyChanged("AvatarImage");
            }
        }
        public string Number
        {
            get
            {
                return _jid?.User ?? string.Empty;
            }
        }


        private void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            // Re-resolves the contact's details whenever the repository changes; the result
            // arrives in ReverseLookupCallback.
            ContactRepository.Instance().FindForJidAsync(this.Jid, this, this.ReverseLookupCallback, true);
        }

        public void ReverseLookupCallback(object userData, List<ContactNextGeneration> contacts)
        {
            // userData is the Kontakt that was passed to the lookup, which here is always this
            // instance.
            var kontakt = (Kontakt)userData;
            kontakt.ContactInfo = ContactNextGeneration.MergeContacts(contacts);
        }

        private void OnPEPStatusChanged(Jid from, string message, int state, bool onPhone)
        {
            // Ignores updates for other JIDs; from must not be null.
            if (from.Bare == _jid?.Bare)
            {
                if (this.PresenceInfo == null)
                {
                    // The ValidUntil of 0 marks entries built from pushed events.
                    this.PresenceInfo = new PresenceInfo
                    {
                        State = state,
                        Statemessage = string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message,
                        Jid = from.Bare,
                        ValidUntil = 0
                    };
                }
                else
                {
                    _presenceInfo.State = state;
                    // An empty message is replaced by the default text for the state.
                    _presenceInfo.Statemessage = string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message;
                    _presenceInfo.Jid = from.Bare;
                    _presenceInfo.ValidUntil = 0;

                    // Properties were changed in place, so the change is announced by hand.
                    this.OnPropertyChanged("PresenceInfo");
                    this.OnPropertyChanged("PresenceMessage");
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a Property of this Contact-Object has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initiates informing the PropertyChanged event-listeners about one Property-change.
        /// </summary>
        /// <param name="propertyName">The name of the changed Property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public enum StateType
        {
            Unknown,
            Active,
            Inactive,
            WaitingMessages,
            NoJid
        }
    }
}
