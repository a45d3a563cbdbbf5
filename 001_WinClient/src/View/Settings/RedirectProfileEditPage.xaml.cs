/*
 * Code-behind for the redirection profile edit page. Loaded fetches the edit view model from
 * SettingsViewModel, sets the app-wide IgnoreKeyPress flag and calls Enter; Unloaded calls Leave
 * and clears the flag. The back button returns to the redirections list only when the profile
 * reports no missing input.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Models.Others;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaction logic for RedirectProfileEditPage.xaml
    /// </summary>
    public partial class RedirectProfileEditPage : ResourceDictionary
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private RedirectionProfileEditViewModel _viewModel;
        private ApplicationBaseX _applicationBase;

        public RedirectProfileEditPage()
        {
            _applicationBase = ApplicationBaseX.Instance();
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((SettingsViewModel)(sender as Grid).DataContext).RedirectionProfileEdit;
            // The flag stays true while this page is loaded, and Unloaded resets it. The two
            // handlers must stay paired, or the flag remains set after the page is left.
            _applicationBase.IgnoreKeyPress = true;
            _viewModel.Enter();
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Leave();
            _applicationBase.IgnoreKeyPress = false;
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            // When input is missing, the click does nothing and the edit page stays open.
            if (!_viewModel.RedirectionProfile.MissingInput)
            {
                _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.Redirections;
            }
        }
    }
}
