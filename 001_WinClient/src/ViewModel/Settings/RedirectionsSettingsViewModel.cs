/*
 * Backs a settings page where redirection profiles are listed and removed, and where each
 * redirection event is mapped to a profile ID. The events are automatic away on inactivity or
 * screen lock, automatic available, manual away, available or do-not-disturb, an Outlook
 * appointment, and application start or stop. Enter fills two observable collections from
 * RedirectionHelper, adds reset and no-op pseudo entries to the pickable list, reads each event's
 * saved ID and raises change notifications; Leave disposes and clears both collections. Property
 * setters save each choice to the application settings as an "id:name" string, while Enter writes
 * the backing fields directly so that loading never saves.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace WinClient.ViewModel.Settings
{
    public class RedirectionsSettingsViewModel : INotifyPropertyChanged
    {
        private readonly static LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        /// <summary>
        /// Sorted view over _redirectionProfilesRaw, ordered by Name and exposed as
        /// RedirectionProfiles; it shows every loaded profile, including ones flagged MissingInput.
        /// </summary>
        private CollectionView _redirectionProfiles;
        private ObservableCollection<RedirectionProfile> _redirectionProfilesRaw;

        /// <summary>
        /// Items for the per-event pickers: the reset and no-op pseudo entries plus profiles that
        /// can be chosen; its view is sorted by Id rather than by name.
        /// </summary>
        private ObservableCollection<RedirectionProfile> _redirectionProfilesSelectListRaw;
        private CollectionView _redirectionProfilesSelectList;

        private QUAROZO.Domain.Models.Settings.Setting _forceAutoRedirectionProfilesSetting;
        private bool _forceAutoRedirectionProfiles;

        /// <summary>
        /// Selected ID per event; besides real profile IDs these can hold the reset or no-op action
        /// IDs, and they fall back to the no-op ID when the saved profile is not in the list.
        /// </summary>
        private long _redirectionProfileIdAutoInactiveAway;
        private long _redirectionProfileIdAutoScreenlockAway;
        private long _redirectionProfileIdAutoAvailable;
        private long _redirectionProfileIdManuallyAway;
        private long _redirectionProfileIdManuallyAvailable;
        private long _redirectionProfileIdManuallyDnd;
        private long _redirectionProfileIdAutoOutlook;
        private long _redirectionProfileIdAutoStartup;
        private long _redirectionProfileIdAutoShutdown;

        public RedirectionsSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;

            _redirectionProfilesSelectListRaw = new ObservableCollection<RedirectionProfile>();
            // GetDefaultView hands back the single default view WPF keeps for this collection, so
            // a binding to the raw collection sees the same sorting.
            _redirectionProfilesSelectList = (CollectionView)CollectionViewSource.GetDefaultView(_redirectionProfilesSelectListRaw);
            _redirectionProfilesSelectList.SortDescriptions.Add(new SortDescription(nameof(RedirectionProfile.Id), ListSortDirection.Ascending));

            _redirectionProfilesRaw = new ObservableCollection<RedirectionProfile>();
            _redirectionProfiles = (CollectionView)CollectionViewSource.GetDefaultView(_redirectionProfilesRaw);
            _redirectionProfiles.SortDescriptions.Add(new SortDescription(nameof(RedirectionProfile.Name), ListSortDirection.Ascending));
        }

        /// <summary>
        /// Reads the flag into the field without raising PropertyChanged, so a binding already
        /// attached keeps the old value until something else notifies.
        /// </summary>
        public void Initialize()
        {
            // A missing stored value becomes false through GetValueOrDefault.
            _forceAutoRedirectionProfiles = _applicationBase.Settings.GetBoolValue(typeof(SettingForceAutoRedirectProfiles)).GetValueOrDefault();
            _forceAutoRedirectionProfilesSetting = _applicationBase.Settings.GetSetting(typeof(SettingForceAutoRedirectProfiles));
        }

        public CollectionView RedirectionProfiles
        {
            get { return _redirectionProfiles; }
        }

        public CollectionView RedirectionProfilesSelectList
        {
            get { return _redirectionProfilesSelectList; }
        }

        public async System.Threading.Tasks.Task Enter()
        {
            // Clearing first keeps a repeated Enter from duplicating entries.
            _redirectionProfilesRaw.Clear();
            _redirectionProfilesSelectListRaw.Clear();

            // The pseudo entries carry action IDs from RedirectionHelper instead of profile IDs
            // and live only in the select list, so SaveRedirectionAction finds no name for them.
            _redirectionProfilesSelectListRaw.Add(new RedirectionProfile() { Id = RedirectionHelper.REDIRECT_ACTION_RESET, Name = Localization.GetString("Einstellungen_Redirections_RedirectionProfilesPerEvent_Reset"), Standard = false });
            _redirectionProfilesSelectListRaw.Add(new RedirectionProfile() { Id = RedirectionHelper.REDIRECT_ACTION_NOOP, Name = Localization.GetString("Einstellungen_Redirections_RedirectionProfilesPerEvent_NoOp"), Standard = false });

            List<QUAROZO.Domain.Models.Others.RedirectionProfile> redirectionProfiles = RedirectionHelper.GetRedirectionProfiles();
            if (redirectionProfiles != null)
            {
                foreach (RedirectionProfile rp in redirectionProfiles)
                {
                    // Both lists hold the same PersistentRedirectionProfile wrapper for a profile.
                    PersistentRedirectionProfile item = new PersistentRedirectionProfile(rp);
                    _redirectionProfilesRaw.Add(item);
                    // Profiles flagged MissingInput still appear in the management list but cannot
                    // be picked for an event.
                    if (!rp.MissingInput)
                    {
                        _redirectionProfilesSelectListRaw.Add(item);
                    }
                    // Only the wrapper is kept, so the loaded original is released from CloneUpdate.
                    rp.Dispose();
                }
            }

            await RedirectionProfile.UpdateCurrentRedirectionProfileAsync();

            // Assigned to the fields, not the properties, so loading does not write the settings
            // back; the main list must already be filled because GetRedirectionProfileAction
            // checks IDs against it.
            _redirectionProfileIdAutoInactiveAway = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.AutoAwayInactive);
            _redirectionProfileIdAutoAvailable = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.AutoAvailable);
            _redirectionProfileIdAutoOutlook = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.OutlookAppointment);
            _redirectionProfileIdAutoScreenlockAway = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.AutoAwayScreenlock);
            _redirectionProfileIdAutoShutdown = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.ApplicationStop);
            _redirectionProfileIdAutoStartup = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.ApplicationStart);
            _redirectionProfileIdManuallyAvailable = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.ManualAvailable);
            _redirectionProfileIdManuallyAway = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.ManualAway);
            _redirectionProfileIdManuallyDnd = GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType.ManualDnd);

            // The fields were set without notification, so this makes the bindings re-read all of
            // them.
            RefreshRedirectionActions();
        }

        /// <summary>
        /// Disposes every entry in both lists, including the reset and no-op entries.
        /// </summary>
        public async System.Threading.Tasks.Task Leave()
        {
            foreach (RedirectionProfile rp in _redirectionProfilesRaw)
            {
                rp.Dispose();
            }

            foreach (RedirectionProfile rpp in _redirectionProfilesSelectListRaw)
            {
                rpp.Dispose();
            }

            // Clear is posted to the dispatcher because the collections back WPF views; awaiting
            // each operation means Leave completes only after both lists are empty.
            await Application.Current.Dispatcher.BeginInvoke(new System.Action(_redirectionProfilesRaw.Clear));
            await Application.Current.Dispatcher.BeginInvoke(new System.Action(_redirectionProfilesSelectListRaw.Clear));
        }

        public QUAROZO.Domain.Models.Settings.Setting ForceAutoRedirectionProfilesSetting
        {
            get
            {
                return _forceAutoRedirectionProfilesSetting;
            }
        }
        
        public bool ForceAutoRedirectionProfiles
        {
            get
            {
                return _forceAutoRedirectionProfiles;
            }

            // The field is updated and announced before the value is saved to the settings.
            set
            {
                _forceAutoRedirectionProfiles = value;
                OnPropertyChanged("ForceAutoRedirectionProfiles");
                _applicationBase.Settings.SetValue(typeof(SettingForceAutoRedirectProfiles), value);
            }
        }

        public long RedirectionProfileIdAutoInactiveAway
        {
            get
            {
                return _redirectionProfileIdAutoInactiveAway;
            }

            // Each per-event setter stores the ID and saves it through SaveRedirectionAction but
            // raises no PropertyChanged, so a value set from code reaches bindings only when
            // RefreshRedirectionActions runs.
            set
            {
                _redirectionProfileIdAutoInactiveAway = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileAutoAwayInactive), value);
            }
        }

        public long RedirectionProfileIdAutoScreenlockAway
        {
            get
            {
                return _redirectionProfileIdAutoScreenlockAway;
            }

            set
            {
                _redirectionProfileIdAutoScreenlockAway = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileAutoAwayScreenlock), value);
            }
        }

        public long RedirectionProfileIdAutoAvailable
        {
            get
            {
                return _redirectionProfileIdAutoAvailable;
            }

            set
            {
                _redirectionProfileIdAutoAvailable = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileAutoAvailable), value);
            }
        }

        public long RedirectionProfileIdManuallyAway
        {
            get
            {
                return _redirectionProfileIdManuallyAway;
            }

            set
            {
                _redirectionProfileIdManuallyAway = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileManualAway), value);
            }
        }

        public long RedirectionProfileIdManuallyAvailable
        {
            get
            {
                return _redirectionProfileIdManuallyAvailable;
            }

            set
            {
                _redirectionProfileIdManuallyAvailable = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileManualAvailable), value);
            }
        }

        public long RedirectionProfileIdManuallyDnd
        {
            get
            {
                return _redirectionProfileIdManuallyDnd;
            }

            set
            {
                _redirectionProfileIdManuallyDnd = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileManualDnd), value);
            }
        }

        public long RedirectionProfileIdAutoOutlook
        {
            get
            {
                return _redirectionProfileIdAutoOutlook;
            }

            set
            {
                _redirectionProfileIdAutoOutlook = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileOutlookAppointment), value);
            }
        }

        public long RedirectionProfileIdAutoStartup
        {
            get
            {
                return _redirectionProfileIdAutoStartup;
            }

            set
            {
                _redirectionProfileIdAutoStartup = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileApplicationStart), value);
            }
        }

        public long RedirectionProfileIdAutoShutdown
        {
            get
            {
                return _redirectionProfileIdAutoShutdown;
            }

            set
            {
                _redirectionProfileIdAutoShutdown = value;
                SaveRedirectionAction(typeof(SettingRedirectProfileApplicationStop), value);
            }
        }

        public void AddRedirectionProfile(RedirectionProfile redirectionProfile)
        {
            // A profile with a blank or whitespace name is ignored, as is one whose Id is already
            // in the main list.
            if (string.IsNullOrWhiteSpace(redirectionProfile.Name))
            {
                return;
            }

            if (_redirectionProfilesRaw.Any(q => q.Id == redirectionProfile.Id) == false)
            {
                // When the incoming profile is active, Active is cleared on every profile already
                // listed before it is added.
                if (redirectionProfile.Active)
                {
                    foreach (RedirectionProfile r in _redirectionProfilesRaw)
                    {
                        r.Active = false;
                    }
                }

                // As in Enter, the same wrapper instance goes into both lists.
                PersistentRedirectionProfile item = new PersistentRedirectionProfile(redirectionProfile);

                // Added to both lists without a MissingInput check; ObservableCollection raises
                // its own change events, so no refresh is called here.
                _redirectionProfilesRaw.Add(item);
                _redirectionProfilesSelectListRaw.Add(item);
            }
        }

        public void RemoveRedirectionProfile(PersistentRedirectionProfile redirectionProfile)
        {
            if (redirectionProfile != null)
            {
                // The lists change only when Delete reports success; a failed delete leaves the
                // profile on screen.
                if (redirectionProfile.Delete())
                {
                    // Removing the active profile also turns redirection off through
                    // SetNoRedirection.
                    if (redirectionProfile.Active)
                    {
                        _applicationBase.RedirectionHelper.SetNoRedirection();
                    }

                    _redirectionProfilesRaw.Remove(redirectionProfile);
                    _redirectionProfilesSelectListRaw.Remove(redirectionProfile);
                    RefreshRedirectionProfileList();
                }
            }
        }

        /// <summary>
        /// Saves "id:name", looking the name up in the main list only; ID 5 for a profile named
        /// "Office" is saved as "5:Office", while a pseudo entry or an unknown ID such as 7 gets an
        /// empty name, "7:".
        /// </summary>
        private void SaveRedirectionAction(System.Type settingType, long id)
        {
            RedirectionProfile rp = _redirectionProfilesRaw.FirstOrDefault(r => r.Id == id);
            _applicationBase.Settings.SetValue(settingType, System.Convert.ToString(id) + ":" + (rp?.Name ?? string.Empty));
        }

        private long GetRedirectionProfileAction(RedirectionHelper.RedirectionActionType actionType)
        {
            // A negative stored ID is returned without a lookup; a positive ID is kept only if the
            // main list holds that profile, and zero or a missing profile becomes the no-op
            // action. A setting pointing at deleted profile 12, for example, yields
            // REDIRECT_ACTION_NOOP.
            long result = _applicationBase.RedirectionHelper.GetRedirectionProfileActionIdFromSetting(actionType);
            if (result < 0 || (result > 0 && RedirectionProfileExists(result)))
            {
                return result;
            }

            return RedirectionHelper.REDIRECT_ACTION_NOOP;
        }

        /// <summary>
        /// Linear search by Id over the main list only, so the pseudo entries never count as
        /// existing.
        /// </summary>
        private bool RedirectionProfileExists(long id)
        {
            return _redirectionProfilesRaw.FirstOrDefault(r => r.Id == id) != null;
        }

        /// <summary>
        /// Refresh re-applies the sorting of both views after a removal; the notifications then
        /// make bound controls read them again.
        /// </summary>
        private void RefreshRedirectionProfileList()
        {
            _redirectionProfiles.Refresh();
            OnPropertyChanged("RedirectionProfiles");

            _redirectionProfilesSelectList.Refresh();
            OnPropertyChanged("RedirectionProfilesSelectList");
        }

        private void RefreshRedirectionActions()
        {
            // The select list is announced first, so pickers re-read their items before their
            // selected IDs.
            OnPropertyChanged("RedirectionProfilesSelectList");
            OnPropertyChanged("RedirectionProfileIdAutoInactiveAway");
            OnPropertyChanged("RedirectionProfileIdAutoScreenlockAway");
            OnPropertyChanged("RedirectionProfileIdAutoAvailable");
            OnPropertyChanged("RedirectionProfileIdManuallyAway");
            OnPropertyChanged("RedirectionProfileIdManuallyAvailable");
            OnPropertyChanged("RedirectionProfileIdManuallyDnd");
            OnPropertyChanged("RedirectionProfileIdAutoOutlook");
            OnPropertyChanged("RedirectionProfileIdAutoStartup");
            OnPropertyChanged("RedirectionProfileIdAutoShutdown");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged for the given name only when a handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
