/*
 * Keeps one audio profile (render, capture and ringtone device ids with stored names, three
 * volumes, and active and default flags) as a bindable object that persists itself. Every setter
 * except Id's raises change notifications and then calls Save. In one transaction, Save clears the
 * default flag on all rows when this profile is default, updates the row with this Id or inserts
 * one, and copies the Id back. Name and existence getters ask the application-wide audio device
 * service first. Every instance subscribes to the application-wide CloneUpdate event, through
 * which another instance with the same positive Id pushes its values here.
 */
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SettingsModel = QUAROZO.Domain.Models.Database.Settings;

namespace QUAROZO.Domain.Models.Audio;
public class AudioProfile : INotifyPropertyChanged
{
    /// <summary>
    /// Shared by all instances; DeactivateAllAudioProfilesExcept, Delete and Save log their caught
    /// exceptions here instead of rethrowing.
    /// </summary>
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The database constructor and OnCloneUpdate write these backing fields directly so that
    /// loading or syncing does not trigger one Save per property.
    /// </summary>
    private string _name;
    private string _renderDeviceId;
    private string _captureDeviceId;
    private string _ringtoneDeviceId;
    private int _renderVolume;
    private int _captureVolume;
    private int _ringtoneVolume;
    private bool _active;
    private bool _isDefault;
    /// <summary>
    /// Stored device names, returned by the name getters only when the device service yields no
    /// device or a blank friendly name for the matching id.
    /// </summary>
    private string _renderDeviceName;
    private string _captureDeviceName;
    private string _ringtoneDeviceName;

    /// <summary>
    /// Save looks up the stored row by this value and, when none matches, inserts a new row and
    /// copies its Id back here; OnCloneUpdate ignores instances whose Id is not positive.
    /// </summary>
    public long Id { get; set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged(nameof(Name));
            // Each assignment is its own database transaction, so setting five properties in a row
            // means five separate writes, and a failed write is only logged because the bool from
            // Save is discarded.
            Save();
        }
    }

    public string RenderDeviceId
    {
        get => _renderDeviceId;
        set
        {
            _renderDeviceId = value;
            OnPropertyChanged(nameof(RenderDeviceId));
            // A new id changes what the name and existence getters return, so bindings on those
            // derived properties are told to re-read too.
            OnPropertyChanged(nameof(RenderDeviceName));
            OnPropertyChanged(nameof(RenderDeviceExists));
            OnPropertyChanged(nameof(CaptureDeviceExists));
            Save();
        }
    }
    public string CaptureDeviceId
    {
        get => _captureDeviceId;
        set
        {
            _captureDeviceId = value;
            OnPropertyChanged(nameof(CaptureDeviceId));
            OnPropertyChanged(nameof(CaptureDeviceName));
            OnPropertyChanged(nameof(RenderDeviceExists));
            OnPropertyChanged(nameof(CaptureDeviceExists));
            Save();
        }
    }
    public string RingtoneDeviceId
    {
        get => _ringtoneDeviceId;
        set
        {
            _ringtoneDeviceId = value;
            OnPropertyChanged(nameof(RingtoneDeviceId));
            OnPropertyChanged(nameof(RingtoneDeviceName));
            Save();
        }
    }
    public int RenderVolume
    {
        get => _renderVolume;
        set
        {
            _renderVolume = value;
            OnPropertyChanged(nameof(RenderVolume));
            Save();
        }
    }
    public int CaptureVolume
    {
        get => _captureVolume;
        set
        {
            _captureVolume = value;
            OnPropertyChanged(nameof(CaptureVolume));
            Save();
        }
    }
    public int RingtoneVolume
    {
        get => _ringtoneVolume;
        set
        {
            _ringtoneVolume = value;
            OnPropertyChanged(nameof(RingtoneVolume));
            Save();
        }
    }
    public bool Active
    {
        get => _active;
        set
        {
            _active = value;
            OnPropertyChanged(nameof(Active));
            Save();
        }
    }
    public bool IsDefault
    {
        get => _isDefault;
        set
        {
            _isDefault = value;
            OnPropertyChanged(nameof(IsDefault));
            Save();

            if (_isDefault)
            {
                // Raised only when the flag becomes true, and after Save, so listeners see the
                // database already holding this profile as the only default and, for a new
                // profile, the Id already assigned by that Save.
                ApplicationBaseX.Instance().EVENTS.RaiseAudioDefaultProfileChanged(Id);
            }
        }
    }

    public string RenderDeviceName 
    { 
        get 
        {
            // Example: if the service knows the id and reports a friendly name, that live name
            // wins; if it returns null or a blank name, the stored _renderDeviceName is returned,
            // which may itself be null.
            string name = ApplicationBaseX.Instance().AudioDeviceService.GetRenderDevice(_renderDeviceId)?.FriendlyName ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            return _renderDeviceName; 
        }
        set
        {
            _renderDeviceName = value;
            OnPropertyChanged(nameof(RenderDeviceName));
            Save();
        }
    }
    public string CaptureDeviceName 
    { 
        get
        {
            string name = ApplicationBaseX.Instance().AudioDeviceService.GetCaptureDevice(_captureDeviceId)?.FriendlyName ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            return _captureDeviceName;
        }
        set
        {
            _captureDeviceName = value;
            OnPropertyChanged(nameof(CaptureDeviceName));
            Save();
        }
    }
    public string RingtoneDeviceName 
    { 
        get
        {
            // The ringtone device is looked up among render devices, not capture devices.
            string name = ApplicationBaseX.Instance().AudioDeviceService.GetRenderDevice(_ringtoneDeviceId)?.FriendlyName ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            return _ringtoneDeviceName;
        }

        set
        {
            _ringtoneDeviceName = value;
            OnPropertyChanged(nameof(RingtoneDeviceName));
            Save();
        }
    }

    public bool RenderDeviceExists 
    {
        // True only while the service returns a device for the current id, so the value changes as
        // devices appear or vanish without any notification from this class.
        get => ApplicationBaseX.Instance().AudioDeviceService.GetRenderDevice(_renderDeviceId) != null;
    }

    public bool CaptureDeviceExists
    {
        get => ApplicationBaseX.Instance().AudioDeviceService.GetCaptureDevice(_captureDeviceId) != null;
    }

    public bool RingtoneDeviceExists
    {
        get => ApplicationBaseX.Instance().AudioDeviceService.GetRenderDevice(_ringtoneDeviceId) != null;
    }

    public AudioProfile()
    {
        // Every constructed profile, including those built from database rows, gets clone updates,
        // and the event source keeps a reference to this instance through the handler.
        ApplicationBaseX.Instance().EVENTS.CloneUpdate += OnCloneUpdate;
    }

    /// <summary>
    /// A profile as stored in the database; the fields are set directly, so nothing is saved.
    /// </summary>
    public AudioProfile(SettingsModel.AudioProfile dbProfile) : this()
    {
        Id = dbProfile.Id;
        _name = dbProfile.Name;
        _renderDeviceId = dbProfile.RenderDevice;
        _renderDeviceName = dbProfile.RenderDeviceName;
        // A missing stored volume becomes 0.
        _renderVolume = (int)(dbProfile.RenderVolume ?? 0);
        _captureDeviceId = dbProfile.CaptureDevice;
        _captureDeviceName = dbProfile.CaptureDeviceName;
        _captureVolume = (int)(dbProfile.CaptureVolume ?? 0);
        _ringtoneDeviceId = dbProfile.RingtoneDevice;
        _ringtoneDeviceName = dbProfile.RingtoneDeviceName;
        _ringtoneVolume = (int)(dbProfile.RingtoneVolume ?? 0);
        // Only the stored value 1 counts as true; 0, null or any other number gives false.
        _active = dbProfile.Active == 1;
        _isDefault = dbProfile.IsDefault == 1;
    }

    /// <summary>
    /// Clears the active flag of every stored profile but the given one.
    /// </summary>
    public static void DeactivateAllAudioProfilesExcept(AudioProfile profile)
    {
        using (var sContext = new SettingsModel.SettingsContext())
        {
            try
            {
                // ExecuteUpdate runs as one bulk statement in the database without loading
                // entities; for rows 1, 2 and 3 with profile 2 given, rows 1 and 3 get Active 0
                // and row 2 is left as it is, not set active. A failure is logged and swallowed,
                // so the caller cannot tell.
                sContext.AudioProfiles.Where(s => s.Id != profile.Id).ExecuteUpdate(s => s.SetProperty(a => a.Active, (long?)0));
            }
            catch (Exception ex)
            {
                log.Error("Unable deactivating audio profiles", ex);
            }
        }
    }

    /// <summary>
    /// Receives the instance that changed; skips itself, non-profile senders and any profile whose
    /// Id differs or is not positive. It then copies fields directly, raises one refresh-all
    /// notification and saves once. Reading the name properties of the clone goes through their
    /// getters, so the device service's live name is copied rather than the clone's stored one.
    /// </summary>
    protected void OnCloneUpdate(object sender, object userdata)
    {
        if (sender != null && sender != this)
        {
            AudioProfile cloned = sender as AudioProfile;
            if (cloned != null)
            {
                if (Id > 0 && cloned.Id == Id)
                {
                    _active = cloned.Active;
                    _captureDeviceId = cloned.CaptureDeviceId;
                    _captureDeviceName = cloned.CaptureDeviceName;
                    _captureVolume = cloned.CaptureVolume;
                    _isDefault = cloned.IsDefault;
                    _name = cloned.Name;
                    _renderDeviceId = cloned.RenderDeviceId;
                    _renderDeviceName = cloned.RenderDeviceName;
                    _renderVolume = cloned.RenderVolume;
                    _ringtoneDeviceId = cloned.RingtoneDeviceId;
                    _ringtoneDeviceName = cloned.RingtoneDeviceName;
                    _ringtoneVolume = cloned._ringtoneVolume;
                    OnPropertyChanged(string.Empty);
                    Save();
                }
            }
        }
    }

    /// <summary>
    /// Builds an entity without an Id so adding it inserts a new row; the names are read through
    /// the getters, so a live friendly name is stored when the service knows the device.
    /// </summary>
    public SettingsModel.AudioProfile GetSQLiteEntity()
    {
        var profile = new SettingsModel.AudioProfile()
        {
            Name = Name,
            CaptureDevice = CaptureDeviceId,
            CaptureDeviceName = CaptureDeviceName,
            CaptureVolume = CaptureVolume,
            RenderDevice = RenderDeviceId,
            RenderDeviceName = RenderDeviceName,
            RenderVolume = RenderVolume,
            RingtoneDevice = RingtoneDeviceId,
            RingtoneDeviceName = RingtoneDeviceName,
            RingtoneVolume = RingtoneVolume,
            Active = Active ? 1 : 0,
            IsDefault = IsDefault ? 1 : 0
        };

        return profile;
    }
    /// <summary>
    /// Copies onto an entity the context already tracks, so SaveChanges writes an update; the
    /// entity's Id is left untouched.
    /// </summary>
    public void PopulateSQLiteEntity(SettingsModel.AudioProfile sqliteAudioProfile)
    {
        sqliteAudioProfile.Name = Name;
        sqliteAudioProfile.Active = Active ? 1 : 0;
        sqliteAudioProfile.IsDefault = IsDefault ? 1 : 0;
        sqliteAudioProfile.CaptureDevice = CaptureDeviceId;
        sqliteAudioProfile.CaptureDeviceName = CaptureDeviceName;
        sqliteAudioProfile.CaptureVolume = CaptureVolume;
        sqliteAudioProfile.RenderDevice = RenderDeviceId;
        sqliteAudioProfile.RenderDeviceName = RenderDeviceName;
        sqliteAudioProfile.RenderVolume = RenderVolume;
        sqliteAudioProfile.RingtoneDevice = RingtoneDeviceId;
        sqliteAudioProfile.RingtoneDeviceName = RingtoneDeviceName;
        sqliteAudioProfile.RingtoneVolume = RingtoneVolume;
    }

    #region DB
    /// <summary>
    /// Deletes the Profile from DB by its ID.
    /// </summary>
    public bool Delete()
    {
        using (var sContext = new SettingsModel.SettingsContext())
        {
            try
            {
                // Deletes directly in the database and ignores the affected count, so it returns
                // true even when no row had this Id.
                sContext.AudioProfiles.Where(s => s.Id == Id).ExecuteDelete();
            }
            catch (Exception ex)
            {
                log.Error("Unable deleting audio profile", ex);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Saves the contens of the object into a DB (insert or update).
    /// </summary>
    public bool Save()
    {
        using (var sContext = new SettingsModel.SettingsContext())
        {
            using (var transact = sContext.Database.BeginTransaction())
            {
                try
                {
                    // The row for this profile is among the tracked entities cleared here, but
                    // PopulateSQLiteEntity sets it back to 1 before SaveChanges, so after commit
                    // only this profile is marked default.
                    if (_isDefault)
                    {
                        sContext.AudioProfiles.ToList().ForEach(a => a.IsDefault = 0);
                    }

                    // An unsaved profile with Id 0 normally matches nothing and takes the insert
                    // branch below.
                    var sqliteAudioProfile = sContext.AudioProfiles.Where(s => s.Id == Id).FirstOrDefault();
                    if (sqliteAudioProfile != null)
                    {
                        PopulateSQLiteEntity(sqliteAudioProfile);
                    }
                    else
                    {
                        sqliteAudioProfile = GetSQLiteEntity();
                        sContext.AudioProfiles.Add(sqliteAudioProfile);
                    }

                    sContext.SaveChanges();
                    transact.Commit();

                    // For an insert this is the key the database just assigned; no change
                    // notification is raised for Id.
                    Id = sqliteAudioProfile.Id;
                }
                catch (Exception ex)
                {

                    // Rolling back also undoes the default clearing above, so a failed save leaves
                    // the previous default profile in place.
                    transact.Rollback();
                    log.Error("Unable saving audio profile", ex);
                    return false;
                }
            }
        }
        return true;
    }
    #endregion

    /// <summary>
    /// An empty property name tells bindings to re-read every property, including names and
    /// existence flags that depend on the device service's current list.
    /// </summary>
    public void Refresh()
    {
        OnPropertyChanged(string.Empty);
    }

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
