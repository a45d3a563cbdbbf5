/*
 * Code-behind for the page that offers contact sources to add. It takes the ApplicationBase from
 * App.Current rather than from ApplicationBaseX. On load it starts the selection view model's
 * InitializeAsync. Clicking an item gives the chosen ContactSourceUI its default settings and adds
 * it to ContactRepository as a phonebook database source. It then returns to the Contacts page and
 * reloads its sources; the back button only returns.
 */
using System.Windows;
using System.Runtime.Versioning;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using QUAROZO.Language;
using QUAROZO.Domain;
using QUAROZO.Utilities;

using WinClient.Controls;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.Model.Events;
using QUAROZO.Domain.Services.Contacts;
using WinClient.UIModel.Contacts;
using WinClient.Model;

namespace WinClient.View.Settings
{
    public partial class ContactSourceSelectionPage : ResourceDictionary
    {
        public ContactSourceSelectionViewModel _viewModel;
        private ApplicationBase _applicationBase;

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ContactSourceSelectionPage()
        {
            // The null-conditional leaves the field null when App.Current is null.
            _applicationBase = App.Current?.ApplicationBase;
            InitializeComponent();
        }

        #region UI-Events

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).ContactSourceSelection;
            // The returned task is not awaited, so the handler returns before initialization has
            // finished.
            _viewModel.InitializeAsync();
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Contacts;
        }

        private void sourceItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var csui = ((System.Windows.Controls.Grid)sender).Tag as ContactSourceUI;

            if(csui != null)
            {
                // Register Standardconfiguration and Values
                ContactRepository.SetContactSourceDefaultSettings(csui);
                // The defaults are applied first, so the source enters the repository with its
                // standard settings already set.
                ContactRepository.Instance().AddContactSource(csui, ContactRepository.ContactRepositorySourceType.PhonebookDatabase);
            }

            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Contacts;

            // The reload makes ContactsSettingsPage list the source that was added just above.
            _viewModel._baseViewModel.Contacts.ReloadContactSources();
        }
        #endregion
    }
}
