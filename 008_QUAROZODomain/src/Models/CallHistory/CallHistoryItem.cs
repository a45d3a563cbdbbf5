/*
 * A timeline entry for one call that adds a numeric type code, a duration, a status, Jabber id and
 * name, flags and a linked contact to TimelineItem. NewContact and DatevNotes notify on every set;
 * the other properties are plain.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using System;

namespace QUAROZO.Domain.Models.CallHistory
{
    public class CallHistoryItem : TimelineItem
    {
        private ContactNextGeneration _newContact;
        private string _datevNotes;

        // for debugging purposes (this is definitely not necessary for precise call history item matching)
        private string _debugId = Guid.NewGuid().ToString();

        /// <summary>
        /// Starts with Unknown status and a fresh contact with id 0, so NewContact is non-null
        /// until someone assigns null.
        /// </summary>
        public CallHistoryItem()
        {
            Status = CallStatusType.Unknown;
            _newContact = new ContactNextGeneration(0);
        }

        /// <summary>
        /// Numeric type code: VerlaufCallHistoryItem reads 2 as missed, 4 as incoming and any other
        /// value as outgoing.
        /// </summary>
        public int Type { get; set; }
        public int Dauer { get; set; }
        public int Id { get; set; }
        public CallStatusType Status { get; set; }
        public string JabberID { get; set; }
        public string JabberName { get; set; }
        public bool Enumcall { get; set; }
        public bool Privatecall { get; set; }
        public bool Read { get; set; }

        public ContactNextGeneration NewContact
        {
            get
            {
                return _newContact;
            }
            set
            {
                _newContact = value;
                OnPropertyChanged("NewContact");
            }
        }

        /// <summary>
        /// Kommentar des lokalen DATEV-Telefons
        /// </summary>
        public string DatevNotes
        {
            get
            {
                return _datevNotes;
            }
            set
            {
                _datevNotes = value;
                OnPropertyChanged("DatevNotes");
            }
        }
    }
}
