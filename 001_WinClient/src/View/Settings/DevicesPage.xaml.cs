/*
 * Code-behind for the devices settings page. When its grid loads, it takes the devices view model
 * from the settings view model, and it routes clicks on audio profile entries to that view model
 * and the shared audio device service. Adding or editing a profile hands a profile to the base
 * view model's profile editor, then switches the settings view to the edit page. The two warning
 * level boxes share one pattern: non-numeric keystrokes are dropped, typed values outside 0 to 100
 * are clamped, and an empty box falls back to 0 when it loses focus.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.UserControls;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Utilities;
using LoggerService = QUAROZO.Domain.Services.Logging.LoggerService;

namespace WinClient.View.Settings
{
	public partial class DevicesPage : ResourceDictionary
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private DevicesViewModel _viewModel;
		private ApplicationBaseX _applicationBase;

		public DevicesPage()
		{
			_applicationBase = ApplicationBaseX.Instance();
			InitializeComponent();
		}

		private void baseGrid_Loaded(object sender, RoutedEventArgs e)
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((System.Windows.Controls.Grid)sender).DataContext;
			_viewModel = settingsViewModel.Devices;
		}

		private void audioProfileListEntry_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The entry's Tag holds its AudioProfile. Switching it on needs
			// CheckAudioProfileForDevices to return true, while an active profile can always be
			// switched off. The second argument is the inverted current state, so each click
			// toggles.
			AudioProfile audioProfile = (AudioProfile)((Grid)sender).Tag;
			if (_applicationBase.AudioDeviceService.CheckAudioProfileForDevices(audioProfile) || audioProfile.Active)
			{
				_viewModel.ActivateAudioProfile(audioProfile.Id, !audioProfile.Active, false);
			}
		}

		private void btnDeleteAudioProfile_Click(object sender, AppButtonClickedEventArgs e)
		{
			AudioProfile selectedAudioProfile = (AudioProfile)((SVGButton)sender).Tag;
			_viewModel.RemoveAudioProfile(selectedAudioProfile);

			// Nachdem das Audio-Profil aus der Datenbank entfernt wurde, müssen die Capture- und Render-Devices neu gezählt werden.
			_applicationBase.AudioDeviceService.ActivateDevices();
		}

		private void btnAddAudioProfile_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Neues AudioProfile-Objekt anlegen
			_viewModel._baseViewModel.AudioProfileEdit.SetAudioProfile(new AudioProfile());

			// The new profile is set on the editor before the view switches, so the edit page
			// opens on it.
			_viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.AudioProfileEdit;

			_applicationBase.AudioDeviceService.ActivateDevices();
		}

		private void btnEditAudioProfile_Click(object sender, AppButtonClickedEventArgs e)
		{
			AudioProfile selectedAudioProfile = (AudioProfile)((SVGButton)sender).Tag;
			// Edits the profile taken from the button's Tag instead of creating a new one.
			_viewModel._baseViewModel.AudioProfileEdit.SetAudioProfile(selectedAudioProfile);
			_viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.AudioProfileEdit;
		}

		private void textBoxWarningLowAudioLevelLimit_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Marking the event handled keeps the character out of the text box, so only input the
			// helper accepts as numeric is typed.
			if (!VariousUtils.IsNumeric(e.Text))
			{
				e.Handled = true;
			}
		}

		private void textBoxWarningLowAudioLevelLimit_TextChanged(object sender, TextChangedEventArgs e)
		{
			var box = (System.Windows.Controls.TextBox)sender;
			try
			{
				// Empty, non-numeric or too large text makes Convert.ToInt32 throw, and the catch
				// ignores it. In-range values are left to the binding and only out-of-range ones
				// are clamped, e.g. 150 becomes 100 and -5 becomes 0.
				var i = Convert.ToInt32(box.Text);
				if (i < 0) _viewModel.WarningLowAudioLevelLimit = 0;
				else if (i > 100) _viewModel.WarningLowAudioLevelLimit = 100;
			}
			catch
			{
			}
		}

		private void textBoxWarningLowAudioLevelLimit_LostFocus(object sender, RoutedEventArgs e)
		{
			var box = (System.Windows.Controls.TextBox)sender;
			// An emptied box would leave no value, so the limit is reset to 0 when focus leaves.
			if (string.IsNullOrWhiteSpace(box.Text))
			{
				_viewModel.WarningLowAudioLevelLimit = 0;
			}
		}

		private void textBoxWarningLowMicrophoneLevelLimit_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!VariousUtils.IsNumeric(e.Text))
			{
				e.Handled = true;
			}
		}

		private void textBoxWarningLowMicrophoneLevelLimit_TextChanged(object sender, TextChangedEventArgs e)
		{
			var box = (System.Windows.Controls.TextBox)sender;
			try
			{
				// Same clamping as for the audio level limit, applied to the microphone level
				// limit.
				var i = Convert.ToInt32(box.Text);
				if (i < 0) _viewModel.WarningLowMicrophoneLevelLimit = 0;
				else if (i > 100) _viewModel.WarningLowMicrophoneLevelLimit = 100;
			}
			catch
			{
			}
		}

		private void textBoxWarningLowMicrophoneLevelLimit_LostFocus(object sender, RoutedEventArgs e)
		{
			var box = (System.Windows.Controls.TextBox)sender;
			if (string.IsNullOrWhiteSpace(box.Text))
			{
				_viewModel.WarningLowMicrophoneLevelLimit = 0;
			}
		}
	}
}
