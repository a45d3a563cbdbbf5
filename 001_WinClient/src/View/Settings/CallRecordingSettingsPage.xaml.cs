/*
 * Backs the call recording settings page. It lets the user pick WAV files for the start and end
 * recording announcements, play the configured ones, and open or choose the folder for recordings.
 * The announcement files are read from the application settings but written through the
 * CallRecordingSettings view model, while the chosen folder is written straight to the settings.
 * The back button returns the settings screen to the Telephony page, using the view model
 * reference taken from the grid's DataContext when the grid loads.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaktionslogik für CallRecordingSettingsPage.xaml
    /// </summary>
    public partial class CallRecordingSettingsPage : ResourceDictionary
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned in baseGrid_Loaded; btnBack_Click depends on that having happened.
        /// </summary>
        private CallRecordingSettingsViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public CallRecordingSettingsPage()
        {
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Grid).DataContext;
            _viewModel = baseViewModel.CallRecordingSettings;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.Telephony;
        }

        private void textBlockCallRecordingAnnouncementStartSoundFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Play chosen audio file
            AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementStartFile)));
        }

        private void btnChangeCallRecordingAnnouncementStartSoundFile_Click(object sender, RoutedEventArgs e)
        {
            // A null setting becomes an empty string, so the File.Exists check below just fails
            // instead of needing its own null check.
            string initialFile = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementStartFile)) ?? String.Empty;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "WAV Files|*.wav";

            // The dialog starts in the current file's folder and preselects its name only while
            // that file still exists. Otherwise it opens at its default location.
            if (System.IO.File.Exists(initialFile))
            {
                dialog.FileName = System.IO.Path.GetFileName(initialFile);
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(initialFile);
            }

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (dialog.ShowDialog() == true)
            {
                // The value is written through the sender's DataContext rather than _viewModel, so
                // this path does not depend on the grid's Loaded handler.
                SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Control).DataContext;

                baseViewModel.CallRecordingSettings.CallRecordingAnnouncementStartSoundFile = dialog.FileName;
            }
        }

        private void textBlockCallRecordingAnnouncementEndSoundFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Play chosen audio file
            AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementEndFile)));
        }

        private void btnChangeCallRecordingAnnouncementEndSoundFile_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the start announcement, but for the end announcement setting and
            // property.
            string initialFile = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementEndFile)) ?? String.Empty;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "WAV Files|*.wav";

            if (System.IO.File.Exists(initialFile))
            {
                dialog.FileName = System.IO.Path.GetFileName(initialFile);
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(initialFile);
            }

            if (dialog.ShowDialog() == true)
            {
                SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Control).DataContext;

                baseViewModel.CallRecordingSettings.CallRecordingAnnouncementEndSoundFile = dialog.FileName;
            }
        }

        /// <summary>
        /// System.IO.Path.Exists is true for an existing file or directory. A missing path is only
        /// logged and nothing is shown to the user.
        /// </summary>
        private void btnOpenCallRecordingsFolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get setting
            string path = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingCallRecordingsFolder));

            // An unset or blank folder setting falls back to Constants.CallRecordingsPath.
            if (string.IsNullOrWhiteSpace(path))
                path = Constants.CallRecordingsPath;

            // Open related folder if possible
            if (System.IO.Path.Exists(path))
                VariousUtils.OpenFolder(path);
            else
                log.Error($"Unable open path for call recordings: {path}");
        }

        private void btnChangeCallRecordingsFolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The main window's handle is passed to ShowDialog so the folder picker opens as a
            // dialog owned by that window.
            WindowInteropHelper helper = new WindowInteropHelper(Switcher.mainWindow);

            CommonOpenFileDialog dialogFolderSelect = new CommonOpenFileDialog()
            {
                IsFolderPicker = true
            };

            // Only an OK result writes the setting; cancelling leaves the previous folder in
            // place.
            if (dialogFolderSelect.ShowDialog(helper.Handle) == CommonFileDialogResult.Ok)
            {
                ApplicationBaseX.Instance().Settings.SetValue(typeof(SettingCallRecordingsFolder), dialogFolderSelect.FileName);
            }
        }
    }
}
