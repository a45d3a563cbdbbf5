/*
 * Represents a contact with names, company, city, email, a Jid, a source and a collection of phone
 * numbers. Each setter raises change notifications for its own property and for the derived
 * strings that depend on it. Editing follows IEditableObject: BeginEdit snapshots the editable
 * fields into a Memento and sets IsEditing, CancelEdit restores that snapshot, and EndEdit saves
 * through ContactRepository on the UI dispatcher. MergeContacts folds several contacts into a new
 * unsaved one with Id 0, taking each field from the first contact that supplies it and collecting
 * numbers without duplicates. CanEdit and CanAddToFavorites combine the source, the Id and the
 * editing state.
 */
#region 

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using Localization = QUAROZO.Language.Localization;

#endregion

namespace QUAROZO.Domain.Models.Contacts
{
    public class ContactNextGeneration : INotifyPropertyChanged, IEditableObject
    {
        #region Fields

        private long _id;
        private string _originalId;
        private string _lastname;
        private string _firstname;
        private string _city;
        private string _company;
        private string _email;
        private string _jid;
        private string _sourceId;
        private PluginBase.DataSourceType _source;
        private string _datevAdressatId;
        private string _datevAdressatName;
        private string _datevDataSource;
        /// <summary>
        /// True from BeginEdit until CancelEdit or the completed save in EndEdit; mirrored into the
        /// application's IgnoreKeyPress flag.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Set to an empty collection by the constructor; later replaced only through the Numbers
        /// setter.
        /// </summary>
        private ObservableCollection<ContactNumber> _numbers;

        #endregion

        #region Constructor

        /// <summary>
        /// Id 0 marks an unsaved contact (IsNew); only positive ids enable CanAddToFavorites.
        /// </summary>
        public ContactNextGeneration(long id)
        {
            _id = id;
            _numbers = new ObservableCollection<ContactNumber>();
        }

        /// <summary>
        /// Combines the fields and number texts into a value for detecting content changes; a null
        /// field contributes 31 in place of its hash.
        /// </summary>
        public int GetCustomHashCode()
        {
            var hash = 13;
            // Worked start: for Id 0, long.GetHashCode returns 0, so hash becomes 13*7+0 = 91.
            // Each later field multiplies by 7 and adds its own hash, or 31 when null.
            hash = (hash * 7) + _id.GetHashCode();
            hash = (hash * 7) + (_lastname?.GetHashCode() ?? 31);
            hash = (hash * 7) + (_firstname?.GetHashCode() ?? 31);
            hash = (hash * 7) + (_company?.GetHashCode() ?? 31);
            hash = (hash * 7) + (_city?.GetHashCode() ?? 31);
            hash = (hash * 7) + (_email?.GetHashCode() ?? 31);
            hash = (hash * 7) + (_jid?.GetHashCode() ?? 31);

            // Only the number texts enter the hash, in collection order, so reordering numbers
            // changes it while changing a type or default flag does not.
            foreach (var number in _numbers)
            {
                hash = (hash * 7) + (number.Number?.GetHashCode() ?? 31);
            }

            return hash;
        }

        #endregion

        #region Read-only properties

        public string FullnameReverse =>
            Formatter.FormatFirstLastNameWithComma(Firstname, Lastname);

        public string Fullname =>
            Formatter.FormatFirstLastNameWithSpace(Firstname, Lastname);

        /// <summary>
        /// The same name as Fullname, with company and city each appended after ", " when
        /// non-blank.
        /// </summary>
        public string FullContactInfo
        {
            get
            {
                var displayName = Formatter.FormatFirstLastNameWithSpace(Firstname, Lastname);

                if (!string.IsNullOrWhiteSpace(_company))
                {
                    displayName += ", " + _company;
                }

                if (!string.IsNullOrWhiteSpace(_city))
                {
                    displayName += ", " + _city;
                }

                return displayName;
            }
        }

        public string DefaultNumberWithType
        {
            get
            {
                if (_numbers != null)
                {
                    // A single number is treated as default even when unflagged; among several the
                    // first flagged one wins, and none flagged gives an empty string.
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
                if (_numbers != null)
                {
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
                }
                return string.Empty;
            }
        }

        public string AdditionalInfo
        {
            get
            {
                var info = string.Empty;

                // JidJid is built from the Jid text on each read. When it yields an object, the
                // raw Jid text is shown; otherwise the first number's text; otherwise an empty
                // string.
                if (JidJid != null)
                {
                    info = Jid;
                }
                else if ((_numbers != null) && (Numbers.Count > 0))
                {
                    info = Numbers.ElementAt(0).Number;
                }

                return info;
            }
        }

        public string AllNumbersFormatted
        {
            get
            {
                var allNumbers = string.Empty;
                // Joins with a bare comma, added only once some text has accumulated, so leading
                // blank numbers leave no leading comma; e.g. "", "123", "456" give "123,456".
                foreach (var contactNumber in _numbers)
                {
                    if (!string.IsNullOrWhiteSpace(allNumbers))
                    {
                        allNumbers += ",";
                    }
                    allNumbers += contactNumber.Number;
                }

                return allNumbers;
            }
        }

        #endregion

        #region Read-write properties

        public long Id
        {
            get { return _id; }
            set
            {
                // IsNew and CanAddToFavorites both depend on the id, so both are re-announced.
                _id = value;
                OnPropertyChanged(nameof(CanAddToFavorites));
                OnPropertyChanged(nameof(IsNew));
            }
        }

        public string OriginalId
        {
            get { return _originalId; }
            // Set without notification; MergeContacts and Clear reset it to an empty string.
            set { _originalId = value; }
        }

        public string Lastname
        {
            get { return _lastname; }
            set
            {
                _lastname = value;
                OnPropertyChanged(nameof(Lastname));
                // Fullname, FullContactInfo and FullnameReverse are built from the name fields, so
                // they are re-announced along with the name.
                OnPropertyChanged(nameof(Fullname));
                OnPropertyChanged(nameof(FullContactInfo));
                OnPropertyChanged(nameof(FullnameReverse));
            }
        }

        public string Firstname
        {
            get { return _firstname; }
            set
            {
                _firstname = value;
                OnPropertyChanged(nameof(Firstname));
                OnPropertyChanged(nameof(Fullname));
                OnPropertyChanged(nameof(FullContactInfo));
                OnPropertyChanged(nameof(FullnameReverse));
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                OnPropertyChanged(nameof(City));
                OnPropertyChanged(nameof(FullContactInfo));
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                _company = value;
                OnPropertyChanged(nameof(Company));
                OnPropertyChanged(nameof(FullContactInfo));
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Jid
        {
            get { return _jid; }
            set
            {
                _jid = value;
                OnPropertyChanged(nameof(Jid));
            }
        }

        /// <summary>
        /// Created afresh from the Jid text on every access; HasNumber reads its User part.
        /// </summary>
        public Messaging.Jid JidJid => Utils.CreateJid(_jid);

        public string SourceId
        {
            get { return _sourceId; }
            set
            {
                _sourceId = value;
                OnPropertyChanged(nameof(SourceId));
            }
        }

        public PluginBase.DataSourceType Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged(nameof(Source));
                OnPropertyChanged(nameof(CanAddToFavorites));
            }
        }

        public string DatevAdressatId
        {
            get { return _datevAdressatId; }
            set
            {
                _datevAdressatId = value;
                OnPropertyChanged(nameof(DatevAdressatId));
                OnPropertyChanged(nameof(FullContactInfo));
            }
        }

        public string DatevAdressatName
        {
            get { return _datevAdressatName; }
            set
            {
                _datevAdressatName = value;
                OnPropertyChanged(nameof(DatevAdressatName));
                OnPropertyChanged(nameof(FullContactInfo));
            }
        }

        public string DatevDataSource
        {
            get { return _datevDataSource; }
            set
            {
                _datevDataSource = value;
                OnPropertyChanged(nameof(DatevDataSource));
                OnPropertyChanged(nameof(FullContactInfo));
            }
        }

        public string SourceName
        {
            get
            {
                // Maps each listed source to a localized resource string; any other value falls
                // back to the Unknown key.
                switch (_source)
                {
                    case PluginBase.DataSourceType.Other:
                        return Localization.GetString("Contact_PhoneBookSource_Other");
                    case PluginBase.DataSourceType.Favorite:
                        return Localization.GetString("Contact_PhoneBookSource_Favorites");
                    case PluginBase.DataSourceType.Teambase:
                        return Localization.GetString("Contact_PhoneBookSource_Teambase");
                    case PluginBase.DataSourceType.Outlook:
                        return Localization.GetString("Contact_PhoneBookSource_Outlook");
                    case PluginBase.DataSourceType.ODBC:
                        return Localization.GetString("Contact_PhoneBookSource_ODBC");
                    case PluginBase.DataSourceType.ExchangeWebService:
                        return Localization.GetString("Contact_PhoneBookSource_Exchange");
                    case PluginBase.DataSourceType.Datev:
                        return Localization.GetString("Contact_PhoneBookSource_Datev");
                    case PluginBase.DataSourceType.HubSpot:
                        return Localization.GetString("Contact_PhoneBookSource_HubSpot");
                    default:
                        return Localization.GetString("Contact_PhoneBookSource_Unknown");
                }
            }
        }

        public string SourceDescription
        {
            get
            {
                // Prefers the description of the locally configured source with this id. It falls
                // back to SourceName when the repository returns no source or no description.
                var localContactSource = ContactRepository.Instance().GetLocalContactSource(_sourceId);
                return localContactSource?.Description ?? SourceName;
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
                OnPropertyChanged(nameof(CanEdit));
                OnPropertyChanged(nameof(CanAddToFavorites));

                // Writes the editing state into an application-wide IgnoreKeyPress flag. The flag
                // is shared, so the most recent IsEditing change on any contact decides its value.
                ApplicationBaseX.Instance().IgnoreKeyPress = _isEditing;
            }
        }

        public bool IsNew => _id == 0;

        /// <summary>
        /// Requires a saved contact (positive Id) that is not from the Favorite source and is not
        /// being edited.
        /// </summary>
        public bool CanAddToFavorites =>
            (_source != PluginBase.DataSourceType.Favorite) && (_isEditing == false) && (_id > 0);

        /// <summary>
        /// Editable when there is no source id, or when the cached capabilities of the source
        /// include the Edit bit, and no edit is already running.
        /// </summary>
        public bool CanEdit =>
            ((string.IsNullOrWhiteSpace(_sourceId) ||
            ((ContactRepository.Instance().GetCapabilitiesForContactSourceFromCache(_sourceId) & ContactRepository.Capabilities.Edit) == ContactRepository.Capabilities.Edit)) && (_isEditing == false));

        public ObservableCollection<ContactNumber> Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                OnPropertyChanged(nameof(Numbers));
            }
        }

        /// <summary>
        /// Tells whether the given text matches this contact, either as the user part of its Jid
        /// (when checkJidUser is set) or as one of its numbers after E.164 normalization with
        /// maxInternLength.
        /// </summary>
        public bool HasNumber(string number, int maxInternLength, bool checkJidUser = false)
        {
            // Returns false when only numbers are checked and there is no number list, and
            // whenever a Jid check is asked for but the Jid text is not valid.
            if ((_numbers == null) && (checkJidUser == false) ||
                (checkJidUser && (Messaging.Jid.IsValid(_jid) == false)))
            {
                return false;
            }
            
            // The Jid user part is compared with the raw input, not with the normalized form.
            var hasJid = checkJidUser && (JidJid.User == number);
            
            var hasNumber = false;
            if (string.IsNullOrWhiteSpace(number) == false)
            {
                // ContactNumber computes NumberE164 with the SettingMaxInternLength setting, so a
                // match depends on the caller passing a comparable length here.
                var numberE164 = Formatter.FormatPhonenumberE164(number, maxInternLength, false);
                hasNumber = _numbers.Any(item => item.NumberE164 == numberE164);
            }

            return hasJid || hasNumber;
        }
        
        /// <summary>
        /// Returns true as soon as a type repeats, e.g. at the second entry sharing a type; an
        /// empty collection gives false.
        /// </summary>
        public bool HasNumbersWithIdenticalType()
        {
            var numberTypesUsed = new List<ContactNumberTypes.NumberType>();
            foreach (var number in _numbers)
            {
                if (numberTypesUsed.Contains(number.Type))
                {
                    return true;
                }
                numberTypesUsed.Add(number.Type);
            }

            return false;
        }
        #endregion
        
        #region Static methods

        /// <summary>
        /// Returns null for null or empty input. Otherwise it returns a new contact with Id 0, so
        /// IsNew is true and CanAddToFavorites is false.
        /// </summary>
        public static ContactNextGeneration MergeContacts(ICollection<ContactNextGeneration> contacts)
        {
            if ((contacts == null) || (contacts.Count == 0))
            {
                return null;
            }

            var mergedContact = new ContactNextGeneration(id: 0);
            // Contacts are visited in collection order, and each field keeps the first non-blank
            // value found; e.g. if the first contact has a blank last name and the second has "X",
            // the merged last name is "X", while the first name still comes from the first contact
            // when it is set there.
            foreach (var currentContact in contacts)
            {
                if (string.IsNullOrWhiteSpace(mergedContact.Lastname))
                {
                    mergedContact.Lastname = currentContact.Lastname;
                }

                if (string.IsNullOrWhiteSpace(mergedContact.Firstname))
                {
                    mergedContact.Firstname = currentContact.Firstname;
                }

                // Email also requires the candidate to be non-blank. For the other fields a blank
                // candidate is copied but can still be replaced by a later contact.
                if (string.IsNullOrWhiteSpace(mergedContact.Email) && (string.IsNullOrWhiteSpace(currentContact.Email) == false))
                {
                    mergedContact.Email = currentContact.Email;
                }

                if (string.IsNullOrWhiteSpace(mergedContact.City))
                {
                    mergedContact.City = currentContact.City;
                }

                if (string.IsNullOrWhiteSpace(mergedContact.Company))
                {
                    mergedContact.Company = currentContact.Company;
                }
                
                // The Jid keeps being replaced until a valid one is found, so an invalid Jid from
                // an earlier contact gives way to a later valid one.
                if (Messaging.Jid.IsValid(mergedContact.Jid) == false)
                {
                    mergedContact.Jid = currentContact.Jid;
                }

                foreach (var number in currentContact.Numbers)
                {
                    // Duplicates are detected on the raw number text, not on NumberE164, and the
                    // original ContactNumber objects are added rather than copies.
                    if (mergedContact.Numbers.Any(item => item.Number == number.Number) == false)
                    {
                        mergedContact.Numbers.Add(number);
                    }
                }
            }

            // Cleared so that the merged result carries no original id.
            mergedContact._originalId = string.Empty;

            return mergedContact;
        }

        /// <summary>
        /// Example: existingName "Desk" with merged full name "First Last" gives "Desk - First
        /// Last". An existingName that is blank or equal to the full name gives "First Last", and
        /// no contacts returns existingName unchanged.
        /// </summary>
        public static string CreateDisplayName(List<ContactNextGeneration> contacts, string existingName)
        {
            if ((contacts == null) || (contacts.Count <= 0))
            {
                return existingName;
            }

            var mergedContact = MergeContacts(contacts);
            var displayName = mergedContact.Fullname;
            if (!string.IsNullOrWhiteSpace(existingName) && (mergedContact.Fullname != existingName))
            {
                displayName = existingName + " - " + displayName;
            }

            return displayName;
        }

        /// <summary>
        /// Resets id, names, contact data and numbers through the setters so bindings update. The
        /// number collection is cleared in place so the bound instance stays the same. Source,
        /// SourceId and the Datev fields are left as they are.
        /// </summary>
        public void Clear()
        {
            Id = 0;
            OriginalId = string.Empty;
            Lastname = string.Empty;
            Firstname = string.Empty;
            Company = string.Empty;
            City = string.Empty;
            Email = string.Empty;
            Jid = string.Empty;
            _numbers.Clear();
        }

        #endregion

        #region IPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IEditableObject implementation

        public void BeginEdit()
        {
            // The snapshot is taken before IsEditing changes, so CancelEdit returns to the state
            // at the start of the edit.
            SaveMemento();
            IsEditing = true;
        }

        public void EndEdit()
        {
            // Queued on the UI dispatcher, so EndEdit returns before the save finishes; IsEditing
            // stays true until the repository save completes.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // A non-null Jid that is not valid is dropped before saving; a null Jid is left as
                // it is.
                if ((_jid != null) && (Messaging.Jid.IsValid(_jid) == false))
                {
                    _jid = null;
                }

                await ContactRepository.Instance().SaveContactAsync(this);
                IsEditing = false;
                OnPropertyChanged("SourceName");
            }));
        }

        /// <summary>
        /// Leaves edit mode first, then restores the snapshot through the setters so bound views
        /// refresh. Without a prior BeginEdit nothing is restored.
        /// </summary>
        public void CancelEdit()
        {
            IsEditing = false;
            RestoreMemento();
        }

        private Memento memento;

        /// <summary>
        /// Snapshot of the editable fields only; Id, source and Datev fields are not part of it.
        /// </summary>
        private class Memento
        {
            public string _lastname;
            public string _firstname;
            public string _company;
            public string _city;
            public string _email;
            public string _jid;
            public ObservableCollection<ContactNumber> _numbers;

            public Memento(string lastname, string firstname, string company, string city, string email, string jid, ObservableCollection<ContactNumber> numbers)
            {
                _lastname = lastname;
                _firstname = firstname;
                _company = company;
                _city = city;
                _email = email;
                _jid = jid;

                // Number entries are copied one by one, so later edits to the live entries do not
                // alter the snapshot.
                _numbers = new ObservableCollection<ContactNumber>();
                foreach (var number in numbers)
                {
                    _numbers.Add(new ContactNumber(number));
                }
            }
        }

        private void SaveMemento()
        {
            // Each BeginEdit replaces the previous snapshot.
            memento = new Memento(_lastname, _firstname, _company, _city, _email, Jid, _numbers);
        }

        private void RestoreMemento()
        {
            if (memento != null)
            {
                Lastname = memento._lastname;
                Firstname = memento._firstname;
                Company = memento._company;
                City = memento._city;
                Email = memento._email;
                Jid = memento._jid;

                // Entries are copied again rather than moved, so the snapshot stays intact for a
                // further cancel.
                _numbers.Clear();
                foreach (var number in memento._numbers)
                {
                    _numbers.Add(new ContactNumber(number));
                }
            }
        }

        #endregion

        #region Enums

        public enum ContactSourceType
        {
            Other,
            Temporary,
            Participants,
            Speeddials,
            Outlook,
            Teambase,
            Favorite,
            ODBC,
            Datev,
            Callhistory,
            ExchangeWebService,
            FallbackSpeeddials
        }

        #endregion

    }
}
