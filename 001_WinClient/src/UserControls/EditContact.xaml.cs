/*
 * Edits one contact's phone numbers in place and passes the result to its owner through two events
 * rather than saving it itself. Save and Cancel read the contact from the Tag of the clicked
 * element, while adding and removing numbers act on the contact in DataContext. Save raises OnSave
 * only after checking that at most one number is marked default and that no two numbers share a
 * type.
 */
using QUAROZO.Domain.Models.Contacts;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using static QUAROZO.Domain.Models.Contacts.ContactNumberTypes;
using QUAROZO.Language;
using static QUAROZO.Domain.Models.Others.ApplicationBaseX;
using QUAROZO.Domain.Models.Others;
using System;

namespace WinClient.UserControls
{
    /// <summary>
    /// Interaction logic for EditContact.xaml
    /// </summary>
    public partial class EditContact : System.Windows.Controls.UserControl
    {
        private List<ContactNumberType> _numberTypes;
        public List<ContactNumberType> NumberTypes
        {
            get { return _numberTypes; }
        }
        public delegate void CancelEventHandler(object sender, ContactEditEventArgs args);
        public event CancelEventHandler OnCancel; 
        public delegate void SaveEventHandler(object sender, ContactEditEventArgs args);
        public event SaveEventHandler OnSave;
        public EditContact()
        {
            // Filled before InitializeComponent so the list already exists when the XAML is
            // loaded; NumberTypes raises no change notice, so a later assignment would not reach
            // bindings.
            _numberTypes = ContactNumberTypes.GetNumberTypes();
            InitializeComponent();
        }

        /// <summary>
        /// Both Fire methods do nothing when no handler is attached.
        /// </summary>
        public void FireOnCancel(ContactEditEventArgs args)
        {
            OnCancel?.Invoke(this, args);
        }
        public void FireOnSave(ContactEditEventArgs args)
        {
            OnSave?.Invoke(this, args);
        }

        public NumberType NumberType { get; set; }

        private void btnSave_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((FrameworkElement)sender).Tag;

            if (contact != null)
            {
                //Test if contact has only one default
                if (contact.Numbers.Count(p => p.IsDefault == true) > 1)
                {
                    // Two or more defaults end the save silently with no error shown; zero
                    // defaults passes this check.
                    return;
                }

                if (contact.HasNumbersWithIdenticalType()) 
                {
                    Instance().EVENTS.RaiseDisplayError("GeneralError", QUAROZO.Language.Localization.GetString("Error_NumbersWithSameType"));
                    return;
                }

                // UserData passes on the clicked element, so this handler must be attached to a
                // TextBlock or the cast throws.
                FireOnSave(new ContactEditEventArgs() { Contact = contact, UserData = (System.Windows.Controls.TextBlock)sender });
            }
        }

        private void btnCancel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((FrameworkElement)sender).Tag;

            if (contact != null)
            {
                FireOnCancel(new ContactEditEventArgs() { Contact = contact, UserData = (System.Windows.Controls.TextBlock)sender });
            }
        }

        private void btnDeleteNumber_Click(object sender, Model.Events.AppButtonClickedEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)this.DataContext;
            // The number comes from the button's Tag and the contact from the control's
            // DataContext; Remove matches the number against that contact's Numbers.
            ContactNumber number = (ContactNumber)((FrameworkElement)sender).Tag;

            contact.Numbers.Remove(number);
        }

        private void btnAddNumber_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)this.DataContext;
            contact.Numbers.Add(new ContactNumber());
        }
    }
}
