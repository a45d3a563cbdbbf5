/*
 * Holds one configured contact source as a bindable object whose setters raise change
 * notifications on the UI dispatcher, and maps it to and from its row in the settings database.
 * Save inserts or updates that row by Id. Delete removes the row and then the source's contacts,
 * and Exists checks by UniqueId. Changing Active starts or stops the source's phonebook connector,
 * so loading, copying or updating an instance can have that side effect. Every instance listens to
 * the application's CloneUpdate event and copies values from another instance with the same Id,
 * which keeps several copies of one source in step.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Database.ContactRepository;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Settings;
using static QUAROZO.Domain.Services.Contacts.ContactRepository;

namespace QUAROZO.Domain.Models.Contacts
{
    public class ContactSource : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region fields

        private string _debugId = Guid.NewGuid().ToString();

        private string _uniqueId;
        private string _name;
        private string _displayName;
        private string _description;
        private string _pluginId;
        private ContactRepositorySourceType _type;
        private int _sortIndex;
        private bool _active;
        private ReplicationSchedule _replicationSchedule;
        private int _replicationCyclicValue;
        private ReplicationCyclicUnit _replicationCyclicUnit;
        /// <summary>
        /// Both DateTime fields are stored in the database as tick counts, so DateTime.MinValue is
        /// written as 0 and read back unchanged.
        /// </summary>
        private DateTime _lastRun;
        private bool _replicationRunning;
        private int _contactCount;
        private bool _lastRunFailed;
        private DateTime _lastRunFailedTimestamp;
        #endregion

        /// <summary>
        /// A new source gets an upper-case GUID as UniqueId and LastRun at DateTime.MinValue. Id
        /// stays 0 until Save reads the inserted row's key back. Active stays false, so no
        /// connector is started.
        /// </summary>
        public ContactSource()
        {
            UniqueId = Guid.NewGuid().ToString().ToUpper();
            ContactCount = 0;
            LastRun = DateTime.MinValue;

            ApplicationBaseX.Instance().EVENTS.CloneUpdate += OnCloneUpdate;
        }
        /// <summary>
        /// Builds the source from its stored row: it shares Id and UniqueId with the row, so
        /// OnCloneUpdate treats all instances built from it as the same source.
        /// </summary>
        public ContactSource(Database.Settings.ContactSource contactSource)
        {
            Id = contactSource.Id;
            UniqueId = contactSource.UniqueId;
            Name = contactSource.Name;
            Description = contactSource.Description;
            PluginId = contactSource.PluginId;
            // Assigning Active here goes through the setter, so loading an active source starts a
            // phonebook connector for the new instance.
            Active = contactSource.Active == 1;
            // Null columns become 0 before the cast, giving the enum's zero member or the number
            // 0.
            Type = (ContactRepositorySourceType)(contactSource.Type ?? 0);
            SortIndex = (int)(contactSource.SortIndex ?? 0);
            ReplicationSchedule = (ReplicationSchedule)(contactSource.ReplicationSchedule ?? 0);
            ReplicationCyclicValue = (int)(contactSource.ReplicationCyclicValue ?? 0);
            ReplicationCyclicUnit = (ReplicationCyclicUnit)(contactSource.ReplicationCyclicUnit ?? 0);
            // A null or 0 tick count gives new DateTime(0), which equals DateTime.MinValue, the
            // same value the parameterless constructor starts with.
            LastRun = new DateTime(contactSource.LastRun ?? 0);
            // Integer flags count as true only when they equal 1; any other value, including null,
            // reads as false.
            ReplicationRunning = contactSource.ReplicationRunning == 1;
            LastRunFailed = contactSource.LastRunFailed == 1;
            LastRunFailedTimestamp = new DateTime(contactSource.LastRunFailedTimestamp ?? 0);

            ApplicationBaseX.Instance().EVENTS.CloneUpdate += OnCloneUpdate;
        }

        /// <summary>
        /// Copies every property including Id and UniqueId, so the copy and the original answer
        /// each other's CloneUpdate events. Active goes through its setter, so copying an active
        /// source also starts a connector for the copy.
        /// </summary>
        public ContactSource(ContactSource contactSource)
        {
            Id = contactSource.Id;
            UniqueId = contactSource.UniqueId;
            Name = contactSource.Name;
            // This reads the getter, which falls back to Name, so when the original has no display
            // name the copy stores Name as its own.
            DisplayName = contactSource.DisplayName;
            Description = contactSource.Description;
            PluginId = contactSource.PluginId;
            Active = contactSource.Active;
            Type = contactSource.Type;
            SortIndex = contactSource.SortIndex;
            ReplicationSchedule = contactSource.ReplicationSchedule;
            ReplicationCyclicValue = contactSource.ReplicationCyclicValue;
            ReplicationCyclicUnit = contactSource.ReplicationCyclicUnit;
            LastRun = contactSource.LastRun;
            ReplicationRunning = contactSource.ReplicationRunning;
            ContactCount = contactSource.ContactCount;
            LastRunFailed = contactSource.LastRunFailed;
            LastRunFailedTimestamp = contactSource.LastRunFailedTimestamp;

            ApplicationBaseX.Instance().EVENTS.CloneUpdate += OnCloneUpdate;
        }

        /// <summary>
        /// Builds a new row for insertion, writing booleans as 1 or 0 and times as ticks, the
        /// inverse of the row constructor. Id, DisplayName and ContactCount are not written; Save
        /// reads the assigned key back after SaveChanges.
        /// </summary>
        public Database.Settings.ContactSource GetSQLiteEntity()
        {
            return new Database.Settings.ContactSource
            {
                UniqueId = UniqueId,
                Name = Name,
                Description = Description,
                PluginId = PluginId,
                Type = (int)Type,
                SortIndex = SortIndex,
                Active = Active ? 1 : 0,
                ReplicationSchedule = (int)ReplicationSchedule,
                ReplicationCyclicValue = ReplicationCyclicValue,
                ReplicationCyclicUnit = (int)ReplicationCyclicUnit,
                LastRun = LastRun.Ticks,
                ReplicationRunning = ReplicationRunning ? 1 : 0,
                LastRunFailed = LastRunFailed ? 1 : 0,
                LastRunFailedTimestamp = LastRunFailedTimestamp.Ticks
            };
        }

        /// <summary>
        /// Overwrites the fields of a row already tracked by a context, using the same conversions
        /// as GetSQLiteEntity. The row's Id is left as it is.
        /// </summary>
        public void PopulateSQLiteEntity(Models.Database.Settings.ContactSource sqliteContactSource)
        {
            sqliteContactSource.UniqueId = UniqueId;
            sqliteContactSource.Name = Name;
            sqliteContactSource.Description = Description;
            sqliteContactSource.PluginId = PluginId;
            sqliteContactSource.Type = (long)Type;
            sqliteContactSource.SortIndex = SortIndex;
            sqliteContactSource.Active = Active ? 1 : 0;
            sqliteContactSource.ReplicationSchedule = (int)ReplicationSchedule;
            sqliteContactSource.ReplicationCyclicValue = ReplicationCyclicValue;
            sqliteContactSource.ReplicationCyclicUnit = (int)ReplicationCyclicUnit;
            sqliteContactSource.LastRun = LastRun.Ticks;
            sqliteContactSource.ReplicationRunning = ReplicationRunning ? 1 : 0;
            sqliteContactSource.LastRunFailed = LastRunFailed ? 1 : 0;
            sqliteContactSource.LastRunFailedTimestamp = LastRunFailedTimestamp.Ticks;
        }

        public long Id { get; set; }

        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; OnPropertyChanged(); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(); }
        }

        public string DisplayName
        {
            get
            {
                // A null, empty or whitespace-only display name falls back to Name, so a display
                // name of " " shows Name.
                if (string.IsNullOrWhiteSpace(_displayName))
                {
                    return _name;
                }

                return _displayName;
            }
            set { _displayName = value; OnPropertyChanged(); }
        }


        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged(); }
        }

        public string PluginId
        {
            get { return _pluginId; }
            set { _pluginId = value; OnPropertyChanged(); }
        }

        public ContactRepositorySourceType Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged(); }
        }

        public int SortIndex
        {
            get { return _sortIndex; }
            set { _sortIndex = value; OnPropertyChanged(); }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                // Only a change from true to false stops the connector. Assigning false to a
                // source that is already inactive only raises the notification.
                if (_active && !value)
                {
                    //Need to stop phonebook connector
                    PhonebookConnectorManager.ExitPhonebookConnector(ApplicationBaseX.Instance(), this);
                }

                // Only a change from false to true starts the connector, passing the stored
                // language setting, or "deu" when none is stored. Both calls run before _active is
                // updated, so the connector manager still sees the old Active value on this
                // instance.
                if (!_active & value)
                {
                    //Need to start phonebook connector
                    PhonebookConnectorManager.InitPhonebookConnector(ApplicationBaseX.Instance(), this, ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu");
                }


                _active = value; 
                OnPropertyChanged();
            }
        }

        public ReplicationSchedule ReplicationSchedule
        {
            get { return _replicationSchedule; }
            set { _replicationSchedule = value; OnPropertyChanged(); }
        }

        public int ReplicationCyclicValue
        {
            get { return _replicationCyclicValue; }
            set { _replicationCyclicValue = value; OnPropertyChanged(); }
        }

        public ReplicationCyclicUnit ReplicationCyclicUnit
        {
            get { return _replicationCyclicUnit; }
            set { _replicationCyclicUnit = value; OnPropertyChanged(); }
        }

        public DateTime LastRun
        {
            get { return _lastRun; }
            set { _lastRun = value; OnPropertyChanged();OnPropertyChanged("MySelf"); }
        }

        public bool ReplicationRunning
        {
            get { return _replicationRunning; }
            set { _replicationRunning = value; OnPropertyChanged(); }
        }

        public int ContactCount
        {
            get { return _contactCount; }
            set { _contactCount = value; OnPropertyChanged(); }
        }

        public bool LastRunFailed
        {
            get { return _lastRunFailed; }
            set { _lastRunFailed = value; OnPropertyChanged(); }
        }

        public DateTime LastRunFailedTimestamp
        {
            get { return _lastRunFailedTimestamp; }
            set { _lastRunFailedTimestamp = value; OnPropertyChanged(); OnPropertyChanged("MySelf"); }
        }

        /// <summary>
        /// Handles CloneUpdate, which carries another instance as the sender. It ignores a null
        /// sender, itself, senders that are not ContactSource and sources with a different Id. It
        /// then copies the sender's values through the setters, so this copy raises its own
        /// notifications. UniqueId and DisplayName are not copied.
        /// </summary>
        private void OnCloneUpdate(object sender, object userdata)
        {
            if (sender == null)
            {
                return;
            }

            if (sender == this) 
            { 
                return; 
            }

            ContactSource contactSource = sender as ContactSource;

            if (contactSource == null) 
            { 
                return; 
            }

            if (contactSource.Id != Id) 
            { 
                return; 
            }
            
            //ID is matching, so we can update our source with the new values

            ContactCount = contactSource.ContactCount;
            ReplicationRunning = contactSource.ReplicationRunning;
            LastRun = contactSource.LastRun;
            ReplicationCyclicUnit = contactSource.ReplicationCyclicUnit;
            ReplicationCyclicValue = contactSource.ReplicationCyclicValue;
            ReplicationSchedule = contactSource.ReplicationSchedule;
            // Going through the setter here starts or stops this instance's connector whenever the
            // sender's Active differs from this instance's value.
            Active = contactSource.Active;
            SortIndex = contactSource.SortIndex;
            Name = contactSource.Name;
            Description = contactSource.Description;
            Type = contactSource.Type;
            PluginId = contactSource.PluginId;
            LastRunFailed = contactSource.LastRunFailed;
            LastRunFailedTimestamp = contactSource.LastRunFailedTimestamp;
        }

        /// <summary>
        /// Returns the instance itself so a binding can target the whole object through a property
        /// name. LastRun and LastRunFailedTimestamp also raise "MySelf", so such bindings
        /// re-evaluate when either time changes.
        /// </summary>
        public ContactSource MySelf
        {
            get { return this; }
        }

        public bool HasSettings
        {
            get
            {
                // Reads the cached capability flags for this UniqueId and tests the bit with value
                // 2. Flags of 3 give 3 & 2 = 2, so the result is true; flags of 1 give 0, so it is
                // false.
                return (ContactRepository.Instance().GetCapabilitiesForContactSourceFromCache(_uniqueId) & 2) == 2;
            }
        }

        /// <summary>
        /// Deletes the settings row by Id, then every contact whose SourceId equals UniqueId, each
        /// in its own context with no shared transaction. If the first delete throws, it returns
        /// false and the contacts are untouched. If the second throws, it returns false after the
        /// row is already gone. The deleted event, carrying UniqueId, is raised only when both
        /// succeed.
        /// </summary>
        public bool Delete()
        {
            using (var context = new Database.Settings.SettingsContext())
            {
                try
                {
                    // ExecuteDelete runs one set-based DELETE in the database without loading
                    // entities and needs no SaveChanges.
                    context.ContactSources.Where(s => s.Id == Id).ExecuteDelete();
                }
                catch (Exception e)
                {
                    log.Error("Unable deleting contact source", e);
                    return false;
                }
            }

            using (var context = new ContactRepositoryContext())
            {
                try
                {
                    context.Contacts.Where(s => s.SourceId == UniqueId).ExecuteDelete();
                }
                catch (Exception e)
                {
                    log.Error("Unable deleting contacts", e);
                    return false;
                }
            }

            ApplicationBaseX.Instance().EVENTS.RaiseContactSourceDeleted(this.UniqueId);

            return true;
        }

        /// <summary>
        /// Looks up the row by Id inside a transaction and overwrites it if found; otherwise it
        /// adds a new row. After the commit, Id takes the key stored on the row, so a later Save
        /// updates that row instead of inserting again. The added event fires only for an insert,
        /// and only after the commit. Any exception rolls back, is logged and makes Save return
        /// false.
        /// </summary>
        public bool Save()
        {
            using (var context = new Database.Settings.SettingsContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        Database.Settings.ContactSource sqliteContactSource = context.ContactSources.Where(s => s.Id == Id).FirstOrDefault();

                        bool isNew = false;

                        if (sqliteContactSource != null)
                        {
                            //We got an existing contact source                        
                            PopulateSQLiteEntity(sqliteContactSource);
                        }
                        else
                        {
                            //New contact
                            sqliteContactSource = GetSQLiteEntity();
                            context.ContactSources.Add(sqliteContactSource);
                            isNew = true;
                        }

                        context.SaveChanges();
                        transaction.Commit();

                        Id = sqliteContactSource.Id;
                        if (isNew)
                        {
                            ApplicationBaseX.Instance().EVENTS.RaiseContactSourceAdded(this);
                        }

                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();
                        log.Error("Unable saving contact source", e);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true or false depending on whether any row has this UniqueId, or null when the
        /// query throws, so callers can tell "not found" from "could not check". It matches on
        /// UniqueId, while Save and Delete match on Id.
        /// </summary>
        public bool? Exists()
        {
            using (var context = new Database.Settings.SettingsContext())
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        return context.ContactSources.Where(s => s.UniqueId == UniqueId).Count() > 0;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a configured description by substring in the lower-cased Name, testing outlook,
        /// cloud, odbc, private phonebook and global phonebook in that order. The first match wins,
        /// so "Outlook Cloud" gets the Outlook text. No match returns an empty string.
        /// </summary>
        private string GetDefaultDescription()
        {
            string nameLower = _name.ToLower();

            if (nameLower.IndexOf("outlook") != -1)
            {
                return ApplicationBaseX.Instance().CONFIG.ContactSourceOutlook;
            }
            else if (nameLower.IndexOf("cloud") != -1)
            {
                return ApplicationBaseX.Instance().CONFIG.ContactSourceMicrosoftCloud;
            }
            else if (nameLower.IndexOf("odbc") != -1)
            {
                return ApplicationBaseX.Instance().CONFIG.ContactSourceOdbc;
            }
            else if (nameLower.IndexOf("private phonebook") != -1)
            {
                return ApplicationBaseX.Instance().CONFIG.ContactSourcePrivatePhonebook;
            }
            else if (nameLower.IndexOf("global phonebook") != -1)
            {
                return ApplicationBaseX.Instance().CONFIG.ContactSourceGlobalPhonebook;
            }

            return "";
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // When no WPF Application object exists, the change is dropped and no event is raised.
            if (System.Windows.Application.Current == null)
            {
                return;
            }

            // Dispatcher.Invoke runs the handlers synchronously on the UI thread and blocks the
            // caller until they finish, so setters called from worker threads can still update
            // bound views.
            System.Windows.Application.Current.Dispatcher.Invoke(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }
    }
}
