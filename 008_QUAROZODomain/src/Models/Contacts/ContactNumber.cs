/*
 * Represents one phone number entry with a type, a default flag and a text for an unrecognized
 * type, raising change notifications for bindings. Assigning Number also stores its E.164 form,
 * computed with the application's max intern length setting or 0 when that setting is unset;
 * NumberE164 exposes this stored value. The copy constructor goes through the same setters.
 * FullNumberInfo shows the number followed by the type's text in parentheses.
 */
using System.ComponentModel;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;

namespace QUAROZO.Domain.Models.Contacts
{
    public class ContactNumber : INotifyPropertyChanged
    {
        #region Constructor

        public ContactNumber()
        {
        }

        /// <summary>
        /// Copies through the setters, so the E.164 form is recomputed with the current setting
        /// rather than copied.
        /// </summary>
        public ContactNumber(ContactNumber contactNumber)
        {
            Number = contactNumber.Number;
            UnknownTypeString = contactNumber.UnknownTypeString;
            IsDefault = contactNumber.IsDefault;
            Type = contactNumber.Type;
        }

        #endregion

        #region Fields

        private string _number;
        private string _numberE164;
        private bool _isDefault;
        private string _unknownTypeString;
        private ContactNumberTypes.NumberType _type;

        #endregion

        #region Properties

        #region Read-only

        public string FullNumberInfo => _number + " (" + ContactNumberTypes.GetTextForNumberType(_type) + ")";

        #endregion

        #region Read-write

        public string Number
        {
            get => _number;
            set
            {
                _number = value;
                // Computed once per assignment, so a later change of the setting does not update
                // existing entries until Number is set again.
                _numberE164 = Formatter.FormatPhonenumberE164(_number,
                    ApplicationBaseX.Instance().Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0, false);
                OnPropertyChanged("Number");
                OnPropertyChanged("FullNumberInfo");
                OnPropertyChanged("NumberE164");
            }
        }


        /// <summary>
        /// Null until Number is first assigned, e.g. right after the parameterless constructor.
        /// </summary>
        public string NumberE164 => _numberE164;


        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                _isDefault = value;
                OnPropertyChanged("IsDefault");
            }
        }

        public string UnknownTypeString
        {
            get => _unknownTypeString;
            set
            {
                _unknownTypeString = value;
                OnPropertyChanged("UnknownTypeString");
            }
        }

        public ContactNumberTypes.NumberType Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("Type");
                // FullNumberInfo contains the type's text, so it is re-announced together with
                // Type.
                OnPropertyChanged("FullNumberInfo");
            }
        }
        #endregion

        #endregion

        #region IPropertyChanged event handler

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
