using System.ComponentModel;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// One speed dial button as provisioned by the web service; a Platzhalter fills a gap in the
    /// button ids. The phone state of its number is followed, so the button can show ringing and
    /// offer a pickup.
    /// </summary>
    public class Kurzwahl : INotifyPropertyChanged
    {
        private ContactStatus.Phone _phoneStatus;

        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public string Number { get; set; }
        public string Jid { get; set; }
        public bool Intern { get; set; }
        public bool Dialnow { get; set; }
        public string EstimatedEmail { get; set; }
        public string EstimatedFullNumber { get; set; }
        public bool Platzhalter { get; set; }

        public Kurzwahl()
        {
            ApplicationBaseX.Instance().EVENTS.PhoneStatusChanged += OnPhoneStatusChanged;
        }

        public Jid JidJid => Utils.CreateJid(Jid);

        public ContactStatus.Phone PhoneStatus
        {
            get => _phoneStatus;
            set
            {
                _phoneStatus = value;
                OnPropertyChanged(nameof(PhoneStatus));
                OnPropertyChanged(nameof(IsRinging));
                OnPropertyChanged(nameof(IsPickupPossible));
            }
        }

        public bool IsRinging => _phoneStatus == ContactStatus.Phone.Ringing;

        /// <summary>
        /// A ringing call can be picked up only at an internal number.
        /// </summary>
        public bool IsPickupPossible => IsRinging && Intern;

        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Bezeichnung) && string.IsNullOrWhiteSpace(Number) && string.IsNullOrWhiteSpace(Jid);
        }

        public void SetJid(string jid)
        {
            Jid = jid;
            OnPropertyChanged(nameof(Jid));
        }

        /// <summary>
        /// Empties the button but keeps its id, so saving it deletes the entry on the server.
        /// </summary>
        public void Clear()
        {
            Bezeichnung = string.Empty;
            Number = string.Empty;
            Jid = string.Empty;
            Intern = false;
            Dialnow = false;
            EstimatedEmail = string.Empty;
            EstimatedFullNumber = string.Empty;
            Platzhalter = true;
            PhoneStatus = ContactStatus.Phone.Unknown;
            OnPropertyChanged(string.Empty);
        }

        private void OnPhoneStatusChanged(string number, ContactStatus.Phone state)
        {
            if (!string.IsNullOrWhiteSpace(Number) && Number == number)
            {
                PhoneStatus = state;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
