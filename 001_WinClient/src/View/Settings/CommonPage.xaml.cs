/*
 * Handles the general settings page. It applies the always-on-top option to the main window at
 * once and refreshes the main button bar. It reloads the logo when the logo source box loses
 * focus, and overwrites the stored call info window position when remembering it is turned off.
 * Logo loading runs asynchronously and reports back through LogoLoaded, which stores the result in
 * the application data before asking the global view model to update the logo.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using WinClient.Tools;
using static WinClient.Tools.SettingTypes;
using WinClient.UserControls;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaktionslogik für CommonPage.xaml
    /// </summary>
    public partial class CommonPage : ResourceDictionary
    {
        private CommonViewModel _viewModel;

        public CommonPage()
        {
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel viewModel = (SettingsViewModel)(sender as Grid).DataContext;
            _viewModel = viewModel.Common;
        }

        private void displayButtonVerlauf_Click(object sender, RoutedEventArgs e)
        {
            // Updates the main button bar immediately after this display button is clicked.
            MainButtonBar.Update();
        }
        
        private void CtiDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void textBoxLogoSource_TextChanged(object sender, TextChangedEventArgs e)
        {
            string textValue = (e.Source as TextBox).Text;

            if (!string.IsNullOrWhiteSpace(textValue))
            {
                SettingsViewModel parentDataContext = (SettingsViewModel)(sender as Control).DataContext;
            }
        }

        private void textBoxLogoUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            string textValue = (e.Source as TextBox).Text;

            if (!string.IsNullOrWhiteSpace(textValue))
            {
                SettingsViewModel parentDataContext = (SettingsViewModel)(sender as Control).DataContext;
            }
        }

        private async void textBoxLogoSource_LostFocus(object sender, RoutedEventArgs e)
        {
            // The source is read from the settings, not from the text box, and a null setting is
            // passed as an empty string.
            await WinClient.Tools.Logo.LoadLogoAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingLogoSource)) ?? string.Empty, LogoLoaded);
        }

        /// <summary>
        /// Callback given to LoadLogoAsync. The target must be stored in AppData before UpdateLogo
        /// runs, because the update follows it.
        /// </summary>
        public void LogoLoaded(string logoTarget)
        {
            App.Current.ApplicationBase.AppData.LogoTarget = logoTarget;
            App.Current?.ApplicationBase.GlobalViewModel.UpdateLogo();
        }

        private void AlwaysOnTop_Checked(object sender, RoutedEventArgs e)
        {
            // Set directly on the main window, so the option takes effect as soon as the box is
            // checked.
            Application.Current.MainWindow.Topmost = true;
        }

        private void AlwaysOnTop_Unchecked(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Topmost = false;
        }

        private void rememberNotificationWindowPosition_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both stored coordinates are overwritten with Int32.MinValue when the option is
            // unchecked; checking it again does not restore them here.
            ApplicationBaseX.Instance().Settings.SetValue(typeof(SettingCallinfoWindowpositionLeft), Int32.MinValue);
            ApplicationBaseX.Instance().Settings.SetValue(typeof(SettingCallinfoWindowpositionTop), Int32.MinValue);
        }
    }
}
