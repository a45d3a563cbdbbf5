/*
 * Edits one audio profile inside the settings screen. When the grid loads, it takes the
 * AudioProfileEdit view model out of the shared SettingsViewModel. Whenever the user leaves
 * through the back button or the grid unloads, the edited profile is handed to the Devices view
 * model. The back button also reactivates audio devices through the application's
 * AudioDeviceService and then switches the settings screen to the Devices page. The three device
 * combo boxes ignore selection changes raised before they are loaded.
 */
using System.Windows;
using System.Windows.Controls;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Audio;
using WinClient.Model.Events;
using WinClient.ViewModel.Settings;
using WinClient.ViewModel;
using static WinClient.Tools.SettingTypes;
using QUAROZO.Domain.Models.Others;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaktionslogik für AudioProfileEditPage.xaml
    /// </summary>
    public partial class AudioProfileEditPage : ResourceDictionary
    {
        /// <summary>
        /// Set only in baseGrid_Loaded. The Unloaded and Back handlers dereference it, so they
        /// depend on Loaded having run first.
        /// </summary>
        private AudioProfileEditViewModel _viewModel;
        private ApplicationBaseX _applicationBase;

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor
        /// </summary>
        public AudioProfileEditPage()
        {
            _applicationBase = ApplicationBaseX.Instance();

            //Initialisierung der View
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {

            SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Grid).DataContext;
            // The grid's DataContext must be a SettingsViewModel or the cast throws, and a sender
            // that is not a Grid gives a null reference.
            _viewModel = baseViewModel.AudioProfileEdit;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // The profile is passed to AddAudioProfile on this path as well as on the back button,
            // so leaving the page either way stores the current edits.
            _viewModel._baseViewModel.Devices.AddAudioProfile(_viewModel.AudioProfile);
        }


        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            // The profile is stored before ActivateDevices runs and before the view switches, so
            // both device activation and the Devices page see the edited profile.
            _viewModel._baseViewModel.Devices.AddAudioProfile(_viewModel.AudioProfile);
            _applicationBase.AudioDeviceService.ActivateDevices();

            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.Devices;
        }

        private void playbackDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //prevent that this event is processed during initialisation
            if (!((ComboBox)sender).IsLoaded)
                return;

            if (e.AddedItems?.Count > 0)
            {
                AudioDevice audioDevice = (AudioDevice)(e.AddedItems[0]);
            }
        }
        private void recordingDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //prevent that this event is processed during initialisation
            if (!((ComboBox)sender).IsLoaded)
                return;

            if (e.AddedItems?.Count > 0)
            {
                AudioDevice audioDevice = (AudioDevice)(e.AddedItems[0]);
            }
        }
        private void ringtoneDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //prevent that this event is processed during initialisation
            if (!((ComboBox)sender).IsLoaded)
                return;

            if (e.AddedItems?.Count > 0)
            {
                AudioDevice audioDevice = (AudioDevice)(e.AddedItems[0]);
            }
        }
    }
}
