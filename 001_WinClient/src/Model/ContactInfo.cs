/*
 * Contact data for the client: ContactIndexInfo carries only a source type, while ContactInfo
 * holds a fixed id, names, an optional Jid and a set of numbers, with helpers to describe, search
 * and test it for emptiness.
 */
using static QUAROZO.Domain.Models.Contacts.ContactNextGeneration;
using QUAROZO.Domain.Models.Messaging;

namespace WinClient.Model
{
    public class ContactIndexInfo
    {
        public ContactSourceType ContactSource { get; set; }
    }

    public class ContactInfo
    {
        private string _id;

        public string Id => _id;        
        public string Name { get; set; }
        public string Firstname { get; set; }
        public Jid Jid { get; set; } = null;        
        public ContactSourceType ContactSource { get; set; }
        private HashSet<string> _numbers = new();
        public HashSet<string> Numbers
        {
            get
            {
                return _numbers;
            }
            set
            {
                _numbers = value;
            }
        }

        /// <summary>
        /// Prefers the bare Jid; otherwise returns whichever number the HashSet enumerates first,
        /// since a HashSet has no defined order, and an empty string when there is neither.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                var additionalInfo = string.Empty;
                if (Jid != null)
                {
                    additionalInfo = Jid.Bare;
                }
                else if (Numbers.Count > 0)
                {
                    additionalInfo = Numbers.ElementAt(0);
                }
                return additionalInfo;
            }
        }

        public ContactInfo(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Exact string match against the current set, so "+1 555" and "1555" count as different
        /// numbers.
        /// </summary>
        public bool HasNumber(string number)
        {
            return _numbers.Contains(number);
        }

        public bool IsEmpty()
        {
            // True only when there is no Jid username, no name, no first name and no number; a Jid
            // with a blank username counts as absent.
            return (Jid == null || string.IsNullOrWhiteSpace(Jid.Username)) && string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(Firstname) && _numbers.Count == 0;
        }          
    }
}
