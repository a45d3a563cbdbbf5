/*
 * Holds one entry as a typed Name and Number, optionally enriched by a list of matching contacts.
 * SetContacts merges those contacts through ContactNextGeneration.MergeContacts into one merged
 * contact and folds its numbers into the holder's own number list. Company, City and Email are
 * read from the merged contact. The display builders combine Name and Number with the merged
 * contact's full name, company and city. Changes are announced through INotifyPropertyChanged, and
 * SetContacts announces all properties at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Models.Contacts
{
    public class ContactDataHolder : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Null until SetContacts receives a non-empty list; every builder below branches on it.
        /// </summary>
        protected ContactNextGeneration _mergedContact;
        private List<ContactNextGeneration> _contacts;
        private string _name;
        private string _number;
        /// <summary>
        /// Created on demand by the Number setter or SetContacts; may hold ContactNumber objects
        /// shared with the contacts passed to SetContacts.
        /// </summary>
        protected List<ContactNumber> _numbers;
        /// <summary>
        /// Static, so one lock serializes SetContacts across all holders, not per instance.
        /// </summary>
        private static readonly SemaphoreSlim _mutexContacts = new SemaphoreSlim(1, 1);

        #endregion

        #region Properties

        #region Read-only

        /// <summary>
        /// Blank rather than null when no merged contact exists; the same holds for City and Email.
        /// </summary>
        public string Company => _mergedContact?.Company ?? string.Empty;

        public string City => _mergedContact?.City ?? string.Empty;

        public string Email => _mergedContact?.Email ?? string.Empty;

        #endregion

        #region Read-write

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                // DisplayName is derived from Name, so bindings to it need their own notification.
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public string DisplayName => BuildDisplayName();

        public string FullContactInfo => BuildFullContactInfo();

        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                // Only seeds the list when it is missing or empty, so a later Number change leaves
                // existing entries alone; e.g. setting "100" on a fresh holder gives one default
                // entry "100", and setting "200" afterwards keeps that entry at "100".
                if ((_numbers == null) || (_numbers.Count == 0))
                {
                    _numbers = new List<ContactNumber> { new ContactNumber { Number = Number, IsDefault = true } };
                }

                OnPropertyChanged(nameof(Number));
            }
        }

        public List<ContactNumber> Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                OnPropertyChanged(nameof(Numbers));
            }
        }

        public string DefaultNumberWithType
        {
            get
            {
                if (_numbers != null)
                {
                    // A single entry counts as default whether or not it is flagged; with several,
                    // the first flagged one wins, and none flagged gives an empty string.
                    if (_numbers.Count == 1)
                    {
                        return _numbers[0].FullNumberInfo;
                    }
                    foreach (var contactNumber in _numbers)
                    {
                        if (contactNumber.IsDefault)
                        {
                            return contactNumber.FullNumberInfo;
                        }
                    }
                }
                return string.Empty;
            }
        }

        public string DefaultNumber
        {
            get
            {
                // Same selection as DefaultNumberWithType, returning the bare number text.
                if (_numbers.Count == 1)
                {
                    return _numbers[0].Number;
                }
                foreach (var contactNumber in _numbers)
                {
                    if (contactNumber.IsDefault)
                    {
                        return contactNumber.Number;
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        #endregion

        #region Functions

        /// <summary>
        /// Without a merged contact: Name, or Number when Name is blank. With one: Name and the
        /// merged full name joined by a hyphen without spaces, e.g. "Desk" and "First Last" give
        /// "Desk-First Last"; a blank Name gives only the full name, and a blank full name gives
        /// only Name.
        /// </summary>
        private string BuildDisplayName()
        {
            if (_mergedContact == null)
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    return Number;
                }
                return Name;
            }

            return string.IsNullOrWhiteSpace(Name)
                      ? _mergedContact.Fullname ?? string.Empty
                      : Name + (!string.IsNullOrWhiteSpace(_mergedContact.Fullname ?? string.Empty)
                                     ? "-" + _mergedContact.Fullname
                                     : string.Empty);
        }

        /// <summary>
        /// Without a merged contact gives "Name - Number", or just Number when Name is blank.
        /// Otherwise it appends company and city to the full name, each after ", " when non-blank,
        /// and prefixes Name with " - "; e.g. "Desk", "First Last", no company and city "Town" give
        /// "Desk - First Last, Town".
        /// </summary>
        private string BuildFullContactInfo()
        {
            if (_mergedContact == null)
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    return Number;
                }
                return Name + " - " + Number;
            }

            var displayName = _mergedContact.Fullname;
            if (!string.IsNullOrWhiteSpace(_mergedContact.Company))
            {
                displayName += ", " + _mergedContact.Company;
            }
            if (!string.IsNullOrWhiteSpace(_mergedContact.City))
            {
                displayName += ", " + _mergedContact.City;
            }

            return string.IsNullOrWhiteSpace(Name)
                      ? displayName
                      : Name + " - " + displayName;
        }

        /// <summary>
        /// Same full name, company and city string as BuildFullContactInfo, without the Name
        /// prefix; it is empty rather than falling back to Number when nothing is merged.
        /// </summary>
        protected string BuildCallContactInfo()
        {
            if (_mergedContact == null)
            {
                return string.Empty;
            }

            var displayName = _mergedContact.Fullname;
            if (!string.IsNullOrWhiteSpace(_mergedContact.Company))
            {
                displayName += ", " + _mergedContact.Company;
            }
            if (!string.IsNullOrWhiteSpace(_mergedContact.City))
            {
                displayName += ", " + _mergedContact.City;
            }

            return displayName;
        }

        /// <summary>
        /// Replaces the contact list and re-merges it. Existing number entries are kept and only
        /// extended, so repeated calls never remove numbers.
        /// </summary>
        public void SetContacts(List<ContactNextGeneration> contacts)
        {
            _mutexContacts.Wait();

            _contacts = contacts;
            // A null or empty list yields a null merged contact, which blanks Company, City and
            // Email and sends the builders to their Name/Number fallbacks.
            _mergedContact = ContactNextGeneration.MergeContacts(_contacts);

            if (_numbers == null)
            {
                _numbers = new List<ContactNumber>();
            }
            if (_mergedContact != null)
            {
                foreach (var number in _mergedContact.Numbers)
                {
                    // Matches on the E.164 form, so entries whose normalized forms are equal count
                    // as one even if typed differently.
                    var contactNumber = _numbers.FirstOrDefault(s => s.NumberE164 == number.NumberE164);
                    // A matching entry with non-blank text takes over the contact's number type,
                    // while keeping its own text and default flag.
                    if ((contactNumber != null) && (!string.IsNullOrWhiteSpace(contactNumber.Number)))
                    {
                        contactNumber.Type = number.Type;
                    }
                    if (contactNumber == null)
                    {
                        // Adds the merged contact's ContactNumber object itself, not a copy, so
                        // later edits to it show in both places.
                        _numbers.Add(number);
                    }
                }
            }

            _mutexContacts.Release();

            // An empty property name signals that all properties changed, so every binding
            // re-reads after a merge.
            OnPropertyChanged(string.Empty);
        }
        #endregion

        #region IPropertyChanged event handler

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
