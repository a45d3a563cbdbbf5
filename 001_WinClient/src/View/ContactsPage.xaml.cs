/*
 * Shows the contact list in a DataGrid and supports search, column sorting, loading more rows on
 * scroll, adding, editing and deleting contacts, favorites, mail and calls. CreateAsync returns
 * the cached page when there is one. Otherwise it builds the page with a new ContactsViewModel and
 * then caches it. Search, backspace and sort changes reload the view model from the start with
 * LoadAsync(true, …). Scrolling near the bottom calls LoadAsync() with no arguments to load
 * further rows. Row handlers read their contact or number from the Tag of the sending element.
 */
using WinClient.Controls;
using WinClient.Helper.Extensions;
using WinClient.Model;
using WinClient.UserControls;
using WinClient.View.Dialogs;
using WinClient.ViewModel;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using WinClient.Model.Events;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Utilities;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using WinClient.Tools;

namespace WinClient.View
{
    /// <summary>
    /// Interaktionslogik für ContactsPage.xaml
    /// </summary>
    public partial class ContactsPage : UserControl
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ContactsViewModel ViewModel { get; set; }

        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Set by the grid's Loaded event; scroll events that come before it do not trigger
        /// loading.
        /// </summary>
        private bool _contactsListLoaded;
        /// <summary>
        /// The last sort property and direction, null until the first header click;
        /// DataGridContacts_Sorting uses it to flip the direction.
        /// </summary>
        private Model.Other.SortBy _lastSortBy;

        public static async Task<ContactsPage> CreateAsync(ApplicationBase applicationBase)
        {
            AppCenterHelper.TrackEvent("OpenPageContacts");

            string className = typeof(ContactsPage).FullName;
            if (applicationBase.PageCache.TryGetValue(className, out object pageObject))
            {
                return (ContactsPage)pageObject;
            }

            // Unlike the view model, the page is cached only after InitializeAsync has finished.
            ContactsPage contactsPage = await new ContactsPage().InitializeAsync(applicationBase);
            applicationBase.PageCache[className] = contactsPage;

            return contactsPage;
        }

        private async Task<ContactsPage> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            // A new view model is created for each new page, with no view model cache.
            ViewModel = await ContactsViewModel.CreateAsync(_applicationBase);

            InitializeComponent();

            return this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_applicationBaseUI.MainButtonBar != null)
            {
                _applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.Contacts;
            }
            textBoxContactSearch.Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When all six fields are blank, EndEdit is skipped and the contact stays in edit mode.
        /// </summary>
        private void editContact_Save(object sender, ContactEditEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(args.Contact.Lastname) && string.IsNullOrWhiteSpace(args.Contact.Firstname) && string.IsNullOrWhiteSpace(args.Contact.Company) &&
                string.IsNullOrWhiteSpace(args.Contact.City) && string.IsNullOrWhiteSpace(args.Contact.Email) && string.IsNullOrWhiteSpace(args.Contact.Jid))
            {
                return;
            }
            args.Contact.EndEdit();
        }

        private void editContact_Cancel(object sender, ContactEditEventArgs args)
        {
            // An Id of 0 is treated as an unsaved entry. After CancelEdit it is removed from the
            // list through the page found above the TextBlock in UserData. A saved contact is only
            // reverted.
            if (args.Contact.Id == 0)
            {
                args.Contact.CancelEdit();
                ContactsPage contactsPage = Utilities.FindParentOfType<ContactsPage>((TextBlock)args.UserData);
                contactsPage?.ViewModel.DeleteContact(args.Contact);
            }
            else
            {
                args.Contact.CancelEdit();
            }
        }

        #region CONTACT

        private async void textBoxContactSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change reloads the list from the start with the search text, then scrolls
            // to the top.
            string search = ((TextBox)sender).Text;
            await ViewModel.LoadAsync(true, search);
            ScrollToTop();
        }

        private async void number_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContactNumber contactNumber = (ContactNumber)((StackPanel)sender).Tag;
            if (contactNumber != null)
            {
                await _applicationBaseUI.CallService.MakeCallAsync(contactNumber.Number, string.Empty);
            }
        }

        private void copyNumber_Click(object sender, AppButtonClickedEventArgs e)
        {
            ContactNumber contactNumber = (ContactNumber)((SVGButton)sender).Tag;
            if (contactNumber != null)
            {
                // A null number copies an empty string to the clipboard.
                Clipboard.SetDataObject(contactNumber.Number ?? string.Empty);
            }
        }

        private void email_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((StackPanel)sender).Tag;
            if (!string.IsNullOrWhiteSpace(contact?.Email))
            {
                try
                {
                    // Errors from opening the mailto link are logged and not passed on.
                    CommonUtils.OpenURL("mailto:" + contact.Email);
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
        }

        private void DataGridContacts_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!_contactsListLoaded)
            {
                return;
            }

            // When IsThumbAtBottom(150) reports the end of the list, the next page is loaded
            // without a reset.
            if (e.IsThumbAtBottom(150))
            {
                ViewModel.LoadAsync();
            }
        }

        public void ScrollToTop()
        {
            // The grid's ScrollViewer is found in its visual tree.
            Utilities.GetChildOfType<ScrollViewer>(DataGridContacts).ScrollToTop();
        }

        private async void btnAddToFavorite_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((TextBlock)sender).Tag;

            // A non-null result means the contact was added. In that case favorites are replicated
            // and a confirmation dialog is shown. FavoritesChanged is raised whatever the result.
            if (await RESTWebservice.Instance().AddPhonebookPrivateAsync(contact, _applicationBase.ApplicationShutdowncancellationToken, false) != null)
            {
                ContactRepository.Instance().ReplicateFavorites();
                new MessageView(QUAROZO.Language.Localization.GetString("Message_Favorite_Added_Header"), QUAROZO.Language.Localization.GetString("Message_Favorite_Added_Text"), false, "", false)
                    { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            }

            _applicationBase.EVENTS.RaiseFavoritesChanged(new EventArgs());
        }

        private void btnEdit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((TextBlock)sender).Tag;
            contact.BeginEdit();
        }

        private async void btnDelete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContactNextGeneration contact = (ContactNextGeneration)((TextBlock)sender).Tag;

            MessageView messageView = new MessageView(QUAROZO.Language.Localization.GetString("Contacts_DeleteContact"), contact.Fullname, true, "", false)
                                            { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // The contact is deleted only when the user confirms the dialog. It leaves the list
            // only if the repository delete succeeds, while FavoritesChanged is raised on any
            // confirmed delete.
            bool? result = messageView.ShowDialog();

            if (result == true)
            {
                if (await ContactRepository.Instance().DeleteContactAsync(contact))
                {
                    //remove contact from the list
                    ViewModel.DeleteContact(contact);
                }

                _applicationBase.EVENTS.RaiseFavoritesChanged(new EventArgs());
            }
        }

        private async void contactList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid lv = (DataGrid)sender;
            if (lv != null)
            {
                // Double-clicking calls the selected contact's default number and does nothing
                // when no row is selected.
                ContactNextGeneration contact = (ContactNextGeneration)lv.SelectedItem;
                if (contact != null)
                {
                    await _applicationBaseUI.CallService.MakeCallAsync(contact.DefaultNumber, string.Empty);
                }
            }
        }

        private async void btnBackspace_Click(object sender, AppButtonClickedEventArgs e)
        {
            // When the box has text, clearing it fires TextChanged, which reloads the list. When
            // it is already empty, the list is reloaded directly. Both paths end at the top.
            if (!string.IsNullOrWhiteSpace(textBoxContactSearch.Text))
            {
                textBoxContactSearch.Text = string.Empty;
                ViewModel.ContactSearch = string.Empty;
            }
            else
            {
                await ViewModel.LoadAsync(true);
            }
            ScrollToTop();
        }

        private void btnAddContact_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The new contact is opened in edit mode, selected in the grid, and the list is
            // scrolled to the top.
            ContactNextGeneration contact = ViewModel.AddContact();
            contact.IsEditing = true;
            DataGridContacts.SelectedItem = contact;
            ScrollToTop();
        }


        #endregion

        #region INPUT TEXT HANDLING

        private void textBoxContactSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            _applicationBase.IgnoreKeyPress = true;
        }

        private void textBoxContactSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            _applicationBase.IgnoreKeyPress = false;
        }
        #endregion

        private async void DefaultNumber_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StackPanel sp = (StackPanel)sender;
            // The Tag here holds the number string itself, not a ContactNumber.
            await _applicationBaseUI.CallService.MakeCallAsync((string)sp.Tag, string.Empty);
        }

        private void DataGridContacts_Loaded(object sender, RoutedEventArgs e)
        {
            _contactsListLoaded = true;
        }

        private void DataGridContacts_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The grid's own sort is suppressed; sorting is done by the view model on reload.
            // Clicking the same column again flips the direction, and another column starts
            // ascending. For example, Name, then Name again, gives ascending and then descending,
            // and a third click gives ascending again.
            e.Handled = true;
            DataGridColumn column = e.Column;
            var currPropperty = Helper.Properties.PropertySortBy.GetProperty(column);

            if (Equals(_lastSortBy?.Property, currPropperty))
            {
                column.SortDirection = _lastSortBy.IsAscending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                column.SortDirection = ListSortDirection.Ascending;
            }
            _lastSortBy = new Model.Other.SortBy(currPropperty, column.SortDirection == ListSortDirection.Ascending ? true : false);

            ViewModel.SortBy = _lastSortBy;
            ViewModel.LoadAsync(true);
        }

        private void DefaultNumber_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb= (TextBlock)sender;
            // Calls the number shown in the TextBlock's text.
            _applicationBaseUI.CallService.MakeCallAsync(tb.Text, "");
        }
    }
}
