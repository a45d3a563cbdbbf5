/*
 * Code-behind for the page listing configured contact sources. Handlers read the source from the
 * clicked control's Tag and then remove it, open its properties, replicate it, toggle its Active
 * flag, or delete its contacts. Navigation works by setting AktuelleAnsicht on the shared
 * SettingsViewModel. The properties route first calls SetContactSource, so
 * ContactSourcePropertiesPage finds that source when it loads. Activation changes follow the
 * properties page's order: set the value, raise a clone update through ApplicationBaseX EVENTS,
 * then Save.
 */
using System;
using System.Windows;
using System.Runtime.Versioning;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using QUAROZO.Language;
using QUAROZO.Domain;
using QUAROZO.Utilities;
using QUAROZO.Domain.Services.Contacts;

using WinClient.Controls;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.Model.Events;

namespace WinClient.View.Settings
{
    public partial class ContactsSettingsPage : ResourceDictionary
    {
        private ContactsSettingsViewModel _viewModel;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;

        public ContactsSettingsPage()
        {
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }

        #region UI-Events
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The other handlers rely on this field, so they work only after the grid has loaded.
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).Contacts;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnRemoveContactSource_Click(object sender, RoutedEventArgs e)
        {
            var source = ((sender as Button).Tag as WinClient.UIModel.Contacts.ContactSourceUI);
            // Removal is left entirely to the view model; this page does not save or raise any
            // event itself.
            _viewModel.RemoveContactSource(source);
        }

        private void btnAddContactSource_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // No source is passed; ContactSourceSelectionPage starts its own InitializeAsync when
            // it loads.
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.ContactSourceSelection;
        }

        private void btnSettingsContactSource_Click(object sender, RoutedEventArgs e)
        {
            var cs = (sender as Button).Tag as QUAROZO.Domain.Models.Contacts.ContactSource;

            // This must come before the view switch, because the properties page reads the source
            // from this view model when it loads.
            _viewModel._baseViewModel.ContactSourceProperties.SetContactSource(cs);
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.ContactSourceProperties;

            e.Handled = true;
        }

        private void btnReplicateContactSource_Click(object sender, RoutedEventArgs e)
        {
            var cs = (sender as Button).Tag as QUAROZO.Domain.Models.Contacts.ContactSource;

            // Replication receives the application's shutdown cancellation token; the call is not
            // awaited, so the click returns at once.
            ContactRepository.Instance().ManuallyReplicateSource(cs, _applicationBase.ApplicationShutdowncancellationToken);
        }

        private void btnDisplayContacts_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the view changes here; no contact source is handed to the viewer.
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.ContactViewer;
        }

        private void btnActivateSource_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var source_item = ((sender as TextBlock).Tag as QUAROZO.Domain.Models.Contacts.ContactSource);

            // Active is set before the clone update, so the update carries the new value; Handled
            // keeps the mouse-down from reaching parent elements.
            source_item.Active = true;
            e.Handled = true;
            _applicationBase.EVENTS.RaiseCloneUpdate(source_item, null);
            source_item.Save();
        }

        private void btnDeactivateSource_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var source_item = ((sender as TextBlock).Tag as QUAROZO.Domain.Models.Contacts.ContactSource);

            // Mirrors the activate handler with Active set to false, in the same order of steps.
            source_item.Active = false;
            e.Handled = true;
            _applicationBase.EVENTS.RaiseCloneUpdate(source_item, null);
            source_item.Save();
        }
        /// <summary>
        /// First clears the viewer's contacts for this source, then awaits the repository delete by
        /// UniqueId. ContactCount is zeroed only after that delete completes, so it stays unchanged
        /// if the delete throws.
        /// </summary>
        private async void btnDeleteContacts_Click(object sender, AppButtonClickedEventArgs e)
        {
            var contactSource = ((sender as WinClient.UserControls.SVGButton).Tag as QUAROZO.Domain.Models.Contacts.ContactSource);

            _viewModel._baseViewModel.ContactViewer.DeleteContacts(contactSource);
            await ContactRepository.Instance().DeleteItemsAsync(contactSource.UniqueId);
            // In a WPF handler, code after await resumes on the UI thread, so the count is updated
            // there.
            contactSource.ContactCount = 0;
        }
        #endregion
    }
}
