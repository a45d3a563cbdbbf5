/*
 * Code-behind for the telephony settings page template. Loaded only stores the telephony view
 * model. The other handlers pick and play ringtone files, open subpages by setting AktuelleAnsicht
 * on the shared settings view model, filter the numeric text boxes and clamp the polling time.
 * Codec check changes and reorders go straight to the view model, which saves or moves the codec
 * list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using WinClient.Model;
using WinClient.Tools;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Logik für TelephonySettingsPage.xaml
    /// </summary>
    public partial class TelephonySettingsPage : ResourceDictionary
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private TelephonySettingsViewModel _viewModel;

        public TelephonySettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This sets _viewModel for the navigation, codec and polling-time handlers. Unlike the
        /// other settings pages, nothing is initialized or disposed here.
        /// </summary>
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((SettingsViewModel)(sender as Grid).DataContext).Telephony;
        }

        private void btnChangeRingtoneInternSound_Click(object sender, RoutedEventArgs e)
        {
            // Get ringtone setting
            var existingValue = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingRingtoneFileIntern)) ?? string.Empty;

            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "WAV Files|*.wav";

            // A missing setting has become an empty string, for which File.Exists is false, so the
            // dialog opens at its default location. A stored path that still exists preselects its
            // file name and folder.
            if (System.IO.File.Exists(existingValue))
            {
                dialog.FileName = System.IO.Path.GetFileName(existingValue);
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(existingValue);
            }
            // ShowDialog returns a nullable bool, and only an explicit true updates the setting,
            // so cancelling or closing keeps the current ringtone. The path is written through the
            // button's DataContext rather than through _viewModel.
            if (dialog.ShowDialog() == true)
            {
                ((SettingsViewModel)(sender as Control).DataContext).Telephony.RingtoneInternSoundFile = dialog.FileName;
            }
        }

        private void textBlockRingtoneInternFileName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This plays the path stored in the setting, not an unsaved choice. The call is not
            // awaited, so the handler returns while playback is started.
            AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingRingtoneFileIntern)));
        }

        /// <summary>
        /// Same flow as the internal ringtone handler, applied to the external ringtone setting and
        /// RingtoneExternSoundFile.
        /// </summary>
        private void btnChangeRingtoneExternSound_Click(object sender, RoutedEventArgs e)
        {
            // Get ringtone setting
            var existingValue = ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingRingtoneFileExtern)) ?? string.Empty;

            var dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "WAV Files|*.wav";

            if (System.IO.File.Exists(existingValue))
            {
                dialog.FileName = System.IO.Path.GetFileName(existingValue);
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(existingValue);
            }
            if (dialog.ShowDialog() == true)
            {
                ((SettingsViewModel)(sender as Control).DataContext).Telephony.RingtoneExternSoundFile = dialog.FileName;
            }
        }

        private void textBlockRingtoneExternFileName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingRingtoneFileExtern)));
        }

        private void btnCallRecordings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the MouseDown from bubbling on to enclosing
            // elements' handlers; the other subpage buttons below do the same.
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.CallRecordingSettings;
            e.Handled = true;
        }

        private void btnCallbackSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.CallbackSettings;
            e.Handled = true;
        }

        private void btnOpenLocationInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Utils.OpenWindowsLocationInfoDialog();
        }

        private void btnOpenTapiSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.TapiSettings;
            e.Handled = true;
        }

        /// <summary>
        /// Setting Handled on PreviewTextInput drops the typed text before the TextBox inserts it,
        /// so only text that VariousUtils.IsNumeric accepts gets in. The three handlers below apply
        /// the same rule to other boxes.
        /// </summary>
        private void textBoxRedirectionSettingsSyncPollingTime_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            if (!VariousUtils.IsNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
        }

        private void textBoxCallhistoryRefreshDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!VariousUtils.IsNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
        }

        private void textBoxNumCallhistoryItems_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!VariousUtils.IsNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
        }

        private void textBoxTimeCallhistoryItems_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!VariousUtils.IsNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Only out-of-range values are clamped here: 5000 becomes 3000 and -5 becomes 0, while a
        /// value such as 1200 is not assigned at all. Empty, non-numeric or too-large text makes
        /// Convert.ToInt32 throw, and the empty catch swallows the exception, leaving the property
        /// unchanged.
        /// </summary>
        private void textBoxRedirectionSettingsSyncPollingTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;

            try
            {
                var value = System.Convert.ToInt32(textBox.Text);
                if (value < 0)
                {
                    _viewModel.RedirectSettingsPollingTime = 0;
                }
                else if (value > 3000)
                {
                    _viewModel.RedirectSettingsPollingTime = 3000;
                }
            }
            catch { }
        }

        private void CheckboxCodec_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking both save the whole codec list, so enabled state is stored
            // right away. The binding checks the boxes while the list is laid out, before
            // baseGrid_Loaded sets the view model; nothing has changed then.
            _viewModel?.SaveAudioCodecs();
        }

        /// <summary>
        /// The null-conditional skips saving while _viewModel is still unset.
        /// </summary>
        private void CheckboxCodec_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel?.SaveAudioCodecs();
        }

        /// <summary>
        /// The button's Tag holds the Grid around the codec list, and the ListView found under that
        /// Grid supplies the selection.
        /// </summary>
        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            var listView = Utilities.GetChildOfType<ListView>((Grid)((Button)sender).Tag);

            // Moving a codec needs exactly one selected item; with none or several selected, the
            // click does nothing.
            if (listView.SelectedItems.Count != 1)
            {
                return;
            }
            var item = (AudioCodec)listView.SelectedItems[0];
            _viewModel.AudioCodecsMoveUp(item);
        }

        /// <summary>
        /// Mirror of ButtonUp_Click that moves the single selected codec down through
        /// AudioCodecsMoveDown.
        /// </summary>
        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            var listView = Utilities.GetChildOfType<ListView>((Grid)((Button)sender).Tag);

            if (listView.SelectedItems.Count != 1)
            {
                return;
            }
            var item = (AudioCodec)listView.SelectedItems[0];
            _viewModel.AudioCodecsMoveDown(item);
        }
    }
}
