/*
 * Code-behind for the quick settings panel. It covers microphone mute, the render and capture
 * volume sliders, sending an SMS, and switching between audio profiles and audio devices. Each
 * instance builds its own QuickSettingsViewModel from the application-wide ApplicationBase and
 * uses it as DataContext, so the XAML bindings and these handlers share that one view model. Text
 * input for the SMS turns on the global IgnoreKeyPress flag while a field has focus. Adding an
 * audio profile hands a new profile to the settings view model and switches to the settings page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.Tools;
using WinClient.UserControls;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
namespace WinClient.View;

public partial class QuickSettings : UserControl
{
  private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

  readonly ApplicationBaseX _applicationBase;
  readonly ApplicationBase _applicationBaseUI;

  #region Properties
  public WinClient.ViewModel.QuickSettingsViewModel QuickSettingsViewModel { get; set; }
  #endregion

  #region Constructor

  public QuickSettings()
  {
    _applicationBaseUI = App.Current.ApplicationBase;
    _applicationBase = ApplicationBaseX.Instance();
    // The view model is created and set as DataContext before InitializeComponent, so bindings
    // resolve against it when the XAML loads.
    QuickSettingsViewModel = new ViewModel.QuickSettingsViewModel(_applicationBaseUI);
    this.DataContext = QuickSettingsViewModel;
    InitializeComponent();
  }

  #endregion

  #region Event Handling

  private void UserControl_Loaded(object sender, RoutedEventArgs e)
  {
  }

  private void btnMicrophone_Click(object sender, AppButtonClickedEventArgs e)
  {
    // The value returned by the toggle is stored as the application's mute state.
    _applicationBase.IsMicroMuted = _applicationBase.AudioDeviceService.ToggleMicrophoneMute(false);
  }

  private void RenderVolumeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
  {
    // Each slider sets its IsManuallySetting flag on mouse down and clears it on mouse up, so the
    // flag is true only while the user drags that slider.
    QuickSettingsViewModel.IsManuallySettingRenderVolume = true;
  }

  private void RenderVolumeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
  {
    QuickSettingsViewModel.IsManuallySettingRenderVolume = false;
  }

  private void CaptureVolumeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
  {
    QuickSettingsViewModel.IsManuallySettingCaptureVolume = true;
  }

  private void CaptureVolumeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
  {
    QuickSettingsViewModel.IsManuallySettingCaptureVolume = false;
  }

  #region Event Handling Send SMS

  private void textBoxSmsNumber_GotFocus(object sender, RoutedEventArgs e)
  {
    // Each SMS text box sets IgnoreKeyPress on focus and clears it when focus leaves.
    _applicationBase.IgnoreKeyPress = true;
  }

  private void textBoxSmsNumber_LostFocus(object sender, RoutedEventArgs e)
  {
    _applicationBase.IgnoreKeyPress = false;
  }

  private void textBoxSmsText_GotFocus(object sender, RoutedEventArgs e)
  {
    _applicationBase.IgnoreKeyPress = true;
  }

  private void textBoxSmsText_LostFocus(object sender, RoutedEventArgs e)
  {
    _applicationBase.IgnoreKeyPress = false;
  }

  private async void sendButton_Click(object sender, AppButtonClickedEventArgs e)
  {
    // Sending is attempted only when both the number and the text are non-empty. Otherwise the
    // click does nothing.
    if (!string.IsNullOrEmpty(textBoxSmsNumber.Text) && !string.IsNullOrEmpty(textBoxSmsText.Text))
    {
      try
      {
        var text = textBoxSmsText.Text;
        if (await RESTWebservice.Instance().SendSmsAsync(textBoxSmsNumber.Text, text, _applicationBase.ApplicationShutdowncancellationToken))
        {
          // On success an info message with the current time, the number and the text is shown,
          // with each CRLF in the text replaced by three spaces. Both fields are then cleared. On
          // failure they keep their contents.
          _applicationBaseUI.AppInformationManager.Add("SmsSent", $"{QUAROZO.Language.Localization.GetString("AppInfo_SmsSent")} ({DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")} - {textBoxSmsNumber.Text}): {text.Replace("\r\n", "   ")}", AppInformationManager.AppInformationType.Info, destructMode: AppInformationManager.AppInformationDestructMode.Auto);
          textBoxSmsNumber.Text = string.Empty;
          textBoxSmsText.Text = string.Empty;
        }
        else
        {
          _applicationBaseUI.AppInformationManager.Add("SmsNotSent", QUAROZO.Language.Localization.GetString("AppInfo_SmsNotSent"), AppInformationManager.AppInformationType.Error, destructMode: AppInformationManager.AppInformationDestructMode.Auto);
        }
      }
      catch (NotSupportedException nse)
      {
        // Only NotSupportedException is caught and logged as a warning. Other exceptions are not
        // caught here.
        log.Warn(nse.Message);
      }
    }
  }

  #endregion

  private void audioProfileListEntry_MouseDown(object sender, MouseButtonEventArgs e)
  {
    AudioProfile audioProfile = (AudioProfile)((Grid)sender).Tag;
    // A profile is toggled only if CheckAudioProfileForDevices accepts it. ActivateAudioProfile
    // gets the inverse of the profile's current Active state.
    if (_applicationBase.AudioDeviceService.CheckAudioProfileForDevices(audioProfile))
      QuickSettingsViewModel.Settings.Devices.ActivateAudioProfile(audioProfile.Id, !audioProfile.Active);
  }

  private void audioProfileButton_MouseDown(object sender, MouseButtonEventArgs e)
  {
    QuickSettingsViewModel.IsAudioProfilesSelected = true;
  }

  private void audioDevicesButton_MouseDown(object sender, MouseButtonEventArgs e)
  {
    // Switching to the devices view first deactivates every audio profile.
    QuickSettingsViewModel.Settings.Devices.DeActivateAllAudioProfiles();
    QuickSettingsViewModel.IsAudioProfilesSelected = false;
  }

  private async void btnAddAudioProfile_MouseDown(object sender, MouseButtonEventArgs e)
  {
    // An empty AudioProfile is loaded into the editor and the editor view is selected before the
    // settings page is created and shown.
    QuickSettingsViewModel.Settings.AudioProfileEdit.SetAudioProfile(new AudioProfile());
    QuickSettingsViewModel.Settings.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.AudioProfileEdit;
    Switcher.Switch(await SettingsPage.CreateAsync(_applicationBaseUI));
  }
  #endregion
}
