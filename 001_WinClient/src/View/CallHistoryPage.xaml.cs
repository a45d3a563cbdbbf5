/*
 * Code-behind for the WPF page that shows call history and voice messages. CreateAsync keeps one
 * page per ApplicationBase in its PageCache, and InitializeAsync builds the view model before the
 * XAML is loaded. The Loaded and Unloaded handlers set the button bar and badges and flip the
 * page-visible flag on the global view model. Row handlers read the bound item from the sender's
 * Tag and pass it on to the view model, the call service or the REST service. Every delete first
 * asks the user to confirm in a Yes/No dialog.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUAROZO.Utilities;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.CallHistory;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Language;
using QUAROZO.Domain.Utilities;
using WinClient.ViewModel;
using WinClient.Tools;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.UserControls;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for CallHistoryPage.xaml
    /// </summary>
    public partial class CallHistoryPage : UserControl
    {
        /// <summary>
        /// Logger for this page type; only the mail-link handler writes to it, when opening the
        /// address fails.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The ApplicationBase passed to CreateAsync, used for UI-side services: CallService,
        /// GlobalViewModel, MainButtonBar and the page cache.
        /// </summary>
        private ApplicationBase _applicationBaseUI;
        private CallHistoryViewModel _viewModel;
        /// <summary>
        /// Singleton from ApplicationBaseX.Instance(), used for settings, the DATEV controller and
        /// the shutdown cancellation token.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// The setter only swaps the field and re-runs nothing; handlers read _viewModel directly.
        /// </summary>
        public CallHistoryViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        /// <summary>
        /// A cached page is returned as is; the page is added to the cache only after InitializeAsync
        /// finishes, so a cached page always has its view model and a failed startup caches nothing.
        /// </summary>
        public static async Task<CallHistoryPage> CreateAsync(ApplicationBase applicationBase)
        {
            // The event is tracked on every call, including calls that return the cached page.
            AppCenterHelper.TrackEvent("OpenPageCallhistory");

            // The full type name is the key, so each ApplicationBase holds at most one call
            // history page.
            string cacheKey = typeof(CallHistoryPage).FullName;
            if (applicationBase.PageCache.TryGetValue(cacheKey, out var cachedPage))
            {
                return (CallHistoryPage)cachedPage;
            }

            var newPage = new CallHistoryPage();
            await newPage.InitializeAsync(applicationBase);
            // The cache is checked again after the await because another CreateAsync call may have
            // cached its page meanwhile; in that case the page built here is dropped and the
            // cached one is returned.
            if (applicationBase.PageCache.TryGetValue(cacheKey, out var startedPage))
            {
                return (CallHistoryPage)startedPage;
            }
            applicationBase.PageCache.Add(cacheKey, newPage);
            return newPage;
        }

        /// <summary>
        /// The view model is created before InitializeComponent, so it already exists when the XAML
        /// loads and when Loaded fires; the returned page is the same instance and the caller
        /// ignores it.
        /// </summary>
        private async Task<CallHistoryPage> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            _viewModel = await CallHistoryViewModel.CreateAsync(_applicationBaseUI);

            this.InitializeComponent();

            return this;
        }

        /// <summary>
        /// WPF raises Loaded each time the cached page is put back into the visual tree, so the
        /// active button and badge reset are repeated on every visit.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // App Buttonbar Status
            if (_applicationBaseUI.MainButtonBar != null)
                _applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.CallHistory;

            // Only the badge of the tab being shown is reset, so the other tab's badge stays until
            // that tab is shown on load.
            if (_viewModel.VoicemessagesVisible)
                await _viewModel.ResetVoicemessageBadgeAsync();
            else
                await _viewModel.ResetCallHistoryBadgeAsync();

            // The flag is set only after the badge reset has been awaited, so it is still false
            // while the reset runs.
            _applicationBaseUI.GlobalViewModel.CallhistoryPageVisible = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the flag raised in UserControl_Loaded, so other code can tell the page is no
            // longer shown.
            _applicationBaseUI.GlobalViewModel.CallhistoryPageVisible = false;
        }

        private void btnDatevKlick_Click(object sender, AppButtonClickedEventArgs e)
        {
            // The button's Tag must hold a CallHistoryItem; any other type makes the cast throw.
            var chi = (CallHistoryItem)((SVGButton)sender).Tag;
            if (chi != null)
            {
                string datevNotes = chi?.DatevNotes ?? string.Empty;
                // When DatevController is null, the click does nothing; missing notes are passed
                // as an empty string.
                _applicationBase.DatevController?.DatevKlick(null, datevNotes, chi.Id);
            }
        }


        private async void number_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The panel's Tag holds the ContactNumber to dial; a null Tag dials nothing.
            var cn = (ContactNumber)((StackPanel)sender).Tag;

            if (cn != null)
            {
                await _applicationBaseUI.CallService.MakeCallAsync(cn.Number, string.Empty, null);
            }
        }

        private void email_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string email = string.Empty;

            // The Tag may be a call history item or a voice message; both are read through
            // ContactDataHolder, and any other Tag leaves email empty so no link is opened.
            if (((StackPanel)sender).Tag is CallHistoryItem chi)
                email = ((ContactDataHolder)chi)?.Email;

            if (((StackPanel)sender).Tag is VoicemessageItem vmi)
                email = ((ContactDataHolder)vmi)?.Email;

            if (!string.IsNullOrWhiteSpace(email))
            {
                try
                {
                    // Opens the default mail program through a mailto link; a failure is logged
                    // and not shown to the user.
                    CommonUtils.OpenURL("mailto:" + email);
                }
                catch (Exception ex)
                {
                    log.Error(string.Empty, ex);
                }
            }
        }

        private void filterAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting the filter on the view model is enough; the grid follows through its
            // Callhistory binding.
            _viewModel.CallHistoryFilter = CallHistory.FilterType.All;
        }

        /// <summary>
        /// Like the other filter handlers, this only sets the view model's filter value.
        /// </summary>
        private void filterMissed_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.CallHistoryFilter = CallHistory.FilterType.Missed;
        }

        private void filterIn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.CallHistoryFilter = CallHistory.FilterType.In;
        }

        private void filterOut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.CallHistoryFilter = CallHistory.FilterType.Out;
        }

        private void DataGridCallHistory_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void DataGridVoicemessages_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void DataGridCallHistory_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void DataGridVoicemessages_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void ScrollToTop()
        {
            // Only the call history grid is scrolled; the voice message grid keeps its position.
            var scrollViewer = Tools.Utilities.GetChildOfType<ScrollViewer>(DataGridCallHistory);
            scrollViewer.ScrollToTop();
        }


        private void DataGridCallHistory_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled cancels the DataGrid's built-in column sort, so rows keep
            // the order the view model gives.
            e.Handled = true;
        }

        private void DataGridVoicemessages_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
        }

        private void editContact_Cancel(object sender, ContactEditEventArgs args)
        {
            // Cancel leaves edit mode and clears the draft contact, so unsaved input is thrown
            // away.
            var chi = args.Contact;

            chi.IsEditing = false;
            chi.Clear();
        }

        private void editContact_Save(object sender, ContactEditEventArgs args)
        {
            var chi = args.Contact;

            // Saving is refused when all six fields are blank; the editor then stays open because
            // IsEditing is not reset.
            if (String.IsNullOrWhiteSpace(chi.Lastname) && String.IsNullOrWhiteSpace(chi.Firstname) && String.IsNullOrWhiteSpace(chi.Company) && String.IsNullOrWhiteSpace(chi.City) && String.IsNullOrWhiteSpace(chi.Email) && String.IsNullOrWhiteSpace(chi.Jid))
            {
                return;
            }

            chi.EndEdit();
        }

        private void btnSendCallbackMessage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag is used without a null check; the sent time is sent as day.month.year with
            // 24-hour time, e.g. 05.03.2024 14:07:09.
            CallHistoryItem chi = (CallHistoryItem)((TextBlock)sender).Tag;

            CallbackMessage.SendCallbackMessageAsync(_applicationBase, _applicationBaseUI, chi.DisplayName, chi.Number, chi.SentTime.ToString("dd.MM.yyyy HH:mm:ss"), chi.Company, chi.City, chi.Email);
        }

        private void btnAddToContacts_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CallHistoryItem chi = (CallHistoryItem)((TextBlock)sender).Tag;

            if (chi != null)
            {
                // Clears any earlier draft first, so fields from a previous add attempt do not
                // carry over.
                chi.NewContact.Clear();

                // Set phonebook def
                ContactSource contactsource = ContactRepository.GetContactSource(PhonebookPrivateStaticPlugin.PluginId);
                // If the private phonebook source is not found, SourceId keeps whatever value
                // Clear left.
                if (contactsource != null)
                {
                    chi.NewContact.SourceId = contactsource.UniqueId;
                }

                // Fill number and details
                chi.NewContact.Lastname = chi.Name;
                chi.NewContact.Jid = chi.JabberID;
                chi.NewContact.Company = chi.Company;
                chi.NewContact.City = chi.City;
                chi.NewContact.Email = chi.Email;

                // The item's own ContactNumber objects are added to the draft as they are, not as
                // new instances.
                foreach (ContactNumber number in chi.Numbers)
                {
                    chi.NewContact.Numbers.Add(number);
                }

                // A missing max-intern-length setting becomes 0 through GetValueOrDefault.
                int maxNumberlen = _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)).GetValueOrDefault();
                // The dialed number is added as a private, non-default entry only when HasNumber
                // does not already find it under that length, so no duplicate is added.
                if (chi.NewContact.HasNumber(chi.Number, maxNumberlen, false) == false)
                {
                    chi.NewContact.Numbers.Add(new ContactNumber()
                    {
                        Number = chi.Number,
                        Type = ContactNumberTypes.NumberType.Private,
                        IsDefault = false,
                    });
                }

                // Enter edit mode
                chi.NewContact.IsEditing = true;
            }
        }

        private async void callHistoryList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid listView = (DataGrid)sender;
            if (listView != null)
            {
                // SelectedItem is null when no row is selected, and then no call is made.
                CallHistoryItem chi = (CallHistoryItem)listView.SelectedItem;
                if (chi != null)
                {
                    await _applicationBaseUI.CallService.MakeCallAsync(chi.Number, string.Empty, null);
                }
            }
        }

        private void btnVoicemessages_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Switching tabs only sets the view model flag; the layout and badges follow from the
            // view model.
            _viewModel.VoicemessagesVisible = true;

        }

        private void btnCallhistory_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            _viewModel.VoicemessagesVisible = false;
        }

        private void OnPlayMedia(object sender, AllInOneMediaPlayerEventArgs args)
        {
            // Mark as read
            long dataId = Convert.ToInt64(args.Tag);
            // The voice message is marked read on the server as soon as playback starts; the call
            // is not awaited and ends on application shutdown through the token.
            RESTWebservice.Instance().SetVoicemessageReadAsync(dataId, true, _applicationBase.ApplicationShutdowncancellationToken, false);
        }

        private void copyNumber_Click(object sender, AppButtonClickedEventArgs e)
        {
            var cn = (ContactNumber)((SVGButton)sender).Tag;

            if (cn != null)
            {
                // A null number is copied as an empty string because Clipboard.SetDataObject does
                // not accept null.
                Clipboard.SetDataObject(cn.Number ?? string.Empty);
            }
        }

        private async void btnDelete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CallHistoryItem chi = (CallHistoryItem)((TextBlock)sender).Tag;

            if (chi != null)
            {
                MessageBoxResult mbr = MessageBox.Show(Localization.GetString("Callhistory_DeleteItemVerification"), Utils.WhitelabelProductname, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    // false deletes only this entry; btnDeleteOlder_MouseDown passes true after
                    // asking with the "and older" prompt.
                    await _viewModel.DeleteCallhistoryItemAsync(chi.Id, false);
                }
            }

        }

        private async void btnDeleteOlder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CallHistoryItem chi = (CallHistoryItem)((TextBlock)sender).Tag;

            if (chi != null)
            {
                MessageBoxResult mbr = MessageBox.Show(Localization.GetString("Callhistory_DeleteItemAndOlderVerification"), Utils.WhitelabelProductname, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    // true is the variant confirmed by the "and older" prompt, so more than this
                    // one entry may be removed.
                    await _viewModel.DeleteCallhistoryItemAsync(chi.Id, true);
                }
            }
        }

        private async void btnDeleteVoicemail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            VoicemessageItem chi = (VoicemessageItem)((TextBlock)sender).Tag;

            if (chi != null)
            {
                MessageBoxResult mbr = MessageBox.Show(Localization.GetString("Callhistory_DeleteItemVerification"), Utils.WhitelabelProductname, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    // The voice message deletes follow the same pattern: false for this entry
                    // alone, true after the "and older" prompt.
                    await _viewModel.DeleteVoicemessageItemAsync(chi.Id, false);
                }
            }
        }

        private async void btnDeleteOlderVoicemail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            VoicemessageItem chi = (VoicemessageItem)((TextBlock)sender).Tag;

            if (chi != null)
            {
                MessageBoxResult mbr = MessageBox.Show(Localization.GetString("Callhistory_DeleteItemAndOlderVerification"), Utils.WhitelabelProductname, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    await _viewModel.DeleteVoicemessageItemAsync(chi.Id, true);
                }
            }
        }

        private void DefaultNumber_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;

            // Dials whatever text the TextBlock shows, without awaiting the call; PreviewMouseDown
            // tunnels, so this runs before handlers on child elements.
            _applicationBaseUI.CallService.MakeCallAsync(textBlock.Text, "", null);
        }
    }
}
