/*
 * Backs the call recording page of the settings dialog. After construction, Initialize loads the
 * Setting objects for the disable and announcement switches and for the start and end announcement
 * files. It also loads the two file paths as plain strings. The path properties write straight
 * back to the settings store and also raise a change for their matching Exists property. That
 * property checks the disk on every read, so the view can flag a missing sound file as soon as a
 * new path is entered.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Settings;
using System.ComponentModel;
using System.IO;

namespace WinClient.ViewModel.Settings;

public class CallRecordingSettingsViewModel : INotifyPropertyChanged
{
    private ApplicationBaseX _applicationBase;
    public SettingsViewModel? _baseViewModel;

    private Setting? _disableCallRecording;

    private Setting? _activateCallRecordingAnnouncement;

    private Setting? _callRecordingAnnouncementStartSoundFileSetting;
    private string _callRecordingAnnouncementStartSoundFile;

    private Setting? _callRecordingAnnouncementEndSoundFileSetting;
    private string _callRecordingAnnouncementEndSoundFile;

    public CallRecordingSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void Initialize()
    {
        _disableCallRecording = _applicationBase.Settings.GetSetting(typeof(SettingDeactivateCallRecordings));
        _activateCallRecordingAnnouncement = _applicationBase.Settings.GetSetting(typeof(SettingActivateCallRecordingAnnouncement));

        // A null stored path becomes an empty string, for which File.Exists returns false, so an
        // unset announcement reads as a missing file instead of a null value.
        _callRecordingAnnouncementStartSoundFile = _applicationBase.Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementStartFile)) ?? string.Empty;
        _callRecordingAnnouncementStartSoundFileSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallRecordingsAnnouncementStartFile));

        _callRecordingAnnouncementEndSoundFile = _applicationBase.Settings.GetStringValue(typeof(SettingCallRecordingsAnnouncementEndFile)) ?? string.Empty;
        _callRecordingAnnouncementEndSoundFileSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallRecordingsAnnouncementEndFile));
    }

    public Setting? DisableCallRecording
    {
        get { return _disableCallRecording; }
    }

    public Setting? ActivateCallRecordingAnnouncement
    {
        get { return _activateCallRecordingAnnouncement; }
    }

    public Setting? CallRecordingAnnouncementStartSoundFileSetting
    {
        get { return _callRecordingAnnouncementStartSoundFileSetting; }
    }

    public bool CallRecordingAnnouncementStartSoundFileExists
    {
        // Evaluated on every read, not cached. The view only picks up a new result when
        // PropertyChanged is raised for this name, which the path setter does.
        get { return File.Exists(_callRecordingAnnouncementStartSoundFile); }
    }

    public string CallRecordingAnnouncementStartSoundFile
    {
        // The null-forgiving operator only silences the compiler; before Initialize runs, the
        // field is still null.
        get { return _callRecordingAnnouncementStartSoundFile!; }
        set
        {
            _callRecordingAnnouncementStartSoundFile = value; OnPropertyChanged("CallRecordingAnnouncementStartSoundFile"); OnPropertyChanged("CallRecordingAnnouncementStartSoundFileExists");
            _applicationBase.Settings.SetValue(typeof(SettingCallRecordingsAnnouncementStartFile), value);
        }
    }

    public Setting? CallRecordingAnnouncementEndSoundFileSetting
    {
        get { return _callRecordingAnnouncementEndSoundFileSetting; }
    }

    public bool CallRecordingAnnouncementEndSoundFileExists
    {
        get { return File.Exists(_callRecordingAnnouncementEndSoundFile); }
    }

    public string CallRecordingAnnouncementEndSoundFile
    {
        get { return _callRecordingAnnouncementEndSoundFile!; }
        // Same order as the start file: store the path, notify both the path and its Exists flag,
        // then persist.
        set { _callRecordingAnnouncementEndSoundFile = value; OnPropertyChanged("CallRecordingAnnouncementEndSoundFile"); OnPropertyChanged("CallRecordingAnnouncementEndSoundFileExists"); _applicationBase.Settings.SetValue(typeof(SettingCallRecordingsAnnouncementEndFile), value); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
