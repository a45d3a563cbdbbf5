/*
 * Lets the user choose which Outlook calendars feed calendar presence. Initialize reads the saved
 * selection from the registry before building the list, because each folder's Selected flag is
 * derived from that set of entry IDs. Selections are saved only on Dispose, which writes the
 * chosen entry IDs back to the registry and asks OutlookCalendarPresence to reactivate.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using System.Collections.Specialized;
using OutlookInterop;
using QUAROZO.Domain.Services.Outlook;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using Microsoft.Win32;
using System.Web;
using Newtonsoft.Json;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;
using QUAROZO.Domain.Services.Phone;
using System.Windows.Interop;
using PluginBase;

namespace WinClient.ViewModel.Settings
{
    public class OutlookCalendarSettingsViewModel : INotifyPropertyChanged, IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel = null;

        StringCollection _activeCalendars = new StringCollection();
        ObservableCollection<OutlookFolderInfo> _calendars = new ObservableCollection<OutlookFolderInfo>();
        /// <summary>
        /// Set only once Outlook has returned a calendar list. It stops SaveValues from replacing
        /// the stored selection with an empty one.
        /// </summary>
        bool _calendarsLoaded = false;

        public OutlookCalendarSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }
        public void Initialize()
        {
            LoadValues();
            FillCalendarList();
        }
        public ObservableCollection<OutlookFolderInfo> Calendars
        {
            get { return _calendars; }
        }

        #region Inner Methods

        /// <summary>
        /// Joins the selected entry IDs with commas; for example, selecting A and C gives "A,C".
        /// The result is stored under the Outlook registry path. A registry failure is logged, and
        /// the presence is still reactivated afterwards. The async reactivation is not awaited, so
        /// Dispose returns before it completes.
        /// </summary>
        private void SaveValues()
        {
            if (!_calendarsLoaded)
            {
                return;
            }
            string calendars = "";
            foreach (var cal in _calendars)
            {
                if (cal.Selected)
                {
                    if (String.IsNullOrEmpty(calendars) == false)
                    {
                        calendars += ",";
                    }
                    calendars += cal.EntryID;
                }
            }
            try
            {
                // CreateSubKey opens the key under the current user's hive, creating it first if
                // it is absent.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPathOutlook))
                {
                    key.SetValue(OutlookCalendarPresence.REGISTRY_KEY_CALENDAR_FOLDERS, calendars);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error saving Outlook calendar settings", ex);
            }
            _applicationBase.OutlookCalendarPresence.ReActivateCalendarPresenceAsync();
        }
        private void LoadValues()
        {
            // The set is cleared first, so a repeated load replaces the set instead of extending
            // it. If reading fails, the set stays empty and no calendar will show as selected.
            _activeCalendars.Clear();
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPathOutlook))
                {
                    OutlookCalendarPresence.ReadActiveCalendarsFromRegistry(key, _activeCalendars);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error loading Outlook calendar settings", ex);
            }
        }

        private void FillCalendarList()
        {
            var calendars = _applicationBase.OutlookWrapper.LoadCalendars();
            // A null result leaves both the existing list and _calendarsLoaded unchanged.
            if (calendars != null)
            {
                _calendarsLoaded = true;
                _calendars.Clear();
                foreach (OutlookFolderInfo folderInfo in calendars)
                {
                    // Each folder's entry ID is matched against the saved set by exact string
                    // comparison.
                    folderInfo.Selected = _activeCalendars.IndexOf(folderInfo.EntryID) != -1;
                    _calendars.Add(folderInfo);
                }
            }
        }

        #endregion Inner Methods

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged Members

        #region IDisposable Members

        public void Dispose()
        {
            SaveValues();
        }

        #endregion

    }




}
