/*
 * Code-behind for the redirections settings page template, where each profile entry, delete button
 * and edit button carries its PersistentRedirectionProfile in Tag. Loaded takes the redirections
 * view model from SettingsViewModel and awaits Enter, and Unloaded awaits Leave. Clicking an entry
 * activates it through the app's RedirectionHelper. Add and edit fill the shared edit view model
 * and then switch the settings view to the edit page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUAROZO.Domain.Models.Others;
using WinClient.Model.Events;
using WinClient.UserControls;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Logik für RedirectionsSettingsPage.xaml
    /// </summary>
    public partial class RedirectionsSettingsPage : ResourceDictionary
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private RedirectionsSettingsViewModel _viewModel;
        private ApplicationBaseX _applicationBase;

        public RedirectionsSettingsPage()
        {
            _applicationBase = ApplicationBaseX.Instance();
            InitializeComponent();
        }

        /// <summary>
        /// The handler is async void so that Enter can be awaited inside an event handler.
        /// _viewModel is assigned before the await, so the other handlers can use it at once.
        /// </summary>
        private async void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((SettingsViewModel)(sender as Grid).DataContext).Redirections;
            await _viewModel.Enter();
        }

        private async void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.Leave();
        }

        private void redirectionProfileListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var redirectionProfile = (PersistentRedirectionProfile)((FrameworkElement)sender).Tag;

            // Profiles flagged with missing input cannot be activated, and the click is ignored
            // for them. Otherwise the profile's Id is passed together with its current active
            // state.
            if (!redirectionProfile.MissingInput)
            {
                _applicationBase.RedirectionHelper.ActivateRedirectionProfile(redirectionProfile.Id, redirectionProfile.IsRedirectionActive(), true);
            }
        }

        private void btnDeleteRedirectionProfile_Click(object sender, AppButtonClickedEventArgs e)
        {
            var profile = (PersistentRedirectionProfile)((FrameworkElement)sender).Tag;

            _viewModel.RemoveRedirectionProfile(profile);
        }

        private void btnAddRedirectionProfile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A fresh profile is put into the edit view model before the view switch, so it is
            // already in place when the edit page loads and calls Enter.
            _viewModel._baseViewModel.RedirectionProfileEdit.SetRedirectionProfile(new PersistentRedirectionProfile());
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.RedirectionProfileEdit;
        }

        private void btnDeactivateRedirections_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _applicationBase.RedirectionHelper.DeactivateAllRedirections();
        }

        private void btnEditRedirectionProfile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var redirectionProfile = (PersistentRedirectionProfile)((FrameworkElement)sender).Tag;

            _viewModel._baseViewModel.RedirectionProfileEdit.SetRedirectionProfile(redirectionProfile);
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.RedirectionProfileEdit;

            // Marking the event handled stops the MouseDown from bubbling further, so MouseDown
            // handlers on enclosing elements do not also run.
            e.Handled = true;
        }
    }
}
