/*
 * Represents one plugin event connector, both as bindable UI state and as a row in the settings
 * database. Changing Active is what starts or stops the connector: the setter calls
 * EventConnectorManager only on a real false/true transition. Save inserts or updates the row by
 * Id inside a transaction and then copies the stored Id back. Delete removes the row directly.
 * Property changes are reported only when a WPF application is running, and they are marshalled
 * onto its UI thread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Settings;

namespace QUAROZO.Domain.Models.Plugins
{
    public class EventConnector : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _uniqueId;
        private string _name;
        private string _displayName;
        private string _description;
        private string _pluginId;
        private bool _active;

        public EventConnector()
        {
            // New connectors get an upper-cased GUID as UniqueId and start inactive.
            _uniqueId = Guid.NewGuid().ToString().ToUpper();
            _active = false;
        }

        /// <summary>
        /// Builds the connector from its stored row; sets the fields directly, so no notifications
        /// fire and no connector is started.
        /// </summary>
        public EventConnector(Database.Settings.EventConnector connector)
        {
            Id = connector.Id;
            _uniqueId = connector.UniqueId;
            _name = connector.Name;
            _description = connector.Description;
            _pluginId = connector.PluginId;
            _active = connector.Active == 1;
        }

        /// <summary>
        /// Copy constructor: it copies DisplayName as well, which the database row does not carry.
        /// It sets fields directly, so no notifications fire and no manager calls are made.
        /// </summary>
        public EventConnector(EventConnector connector)
        {
            Id = connector.Id;
            _uniqueId = connector.UniqueId;
            _name = connector.Name;
            _displayName = connector.DisplayName;
            _description = connector.Description;
            _pluginId = connector.PluginId;
            _active = connector.Active;
        }

        /// <summary>
        /// Id is left unset so the database assigns it on insert; Save then copies it back. Active
        /// is stored as 1 or 0.
        /// </summary>
        public Database.Settings.EventConnector GetSQLiteEntity()
        {
            return new Database.Settings.EventConnector()
            {
                UniqueId = this.UniqueId,
                Name = this.Name,
                Description = this.Description,
                PluginId = this.PluginId,
                Active = this.Active ? 1 : 0
            };
        }

        /// <summary>
        /// Overwrites a tracked entity in place, so SaveChanges emits an update instead of an
        /// insert.
        /// </summary>
        public void PopulateSQLiteEntity(Database.Settings.EventConnector sqliteEventConnector)
        {
            sqliteEventConnector.UniqueId = this.UniqueId;
            sqliteEventConnector.Name = this.Name;
            sqliteEventConnector.Description = this.Description;
            sqliteEventConnector.PluginId = this.PluginId;
            sqliteEventConnector.Active = this.Active ? 1 : 0;
        }
        public long Id { get; set; }

        public string UniqueId
        {
            get { return _uniqueId; }
            set
            {
                _uniqueId = value;
                OnPropertyChanged("UniqueId");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string PluginId
        {
            get { return _pluginId; }
            set
            {
                _pluginId = value;
                OnPropertyChanged("PluginId");
            }
        }


        public bool Active
        {
            get { return _active; }
            set
            {
                // Only real transitions reach the manager. True to false exits the connector,
                // false to true initialises it, and assigning the current value only raises a
                // notification. The manager is called before _active changes, so it still sees the
                // old state.
                if (_active && !value)
                {
                    EventConnectorManager.ExitEventConnector(ApplicationBaseX.Instance(), this);
                }

                if (!_active && value)
                {
                    // The language setting is passed to the connector, falling back to "deu" when
                    // it returns null.
                    EventConnectorManager.InitEventConnector(ApplicationBaseX.Instance(), this, ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu");
                }

                _active = value;
                OnPropertyChanged("Active");
            }
        }

        public bool Delete()
        {
            using (var fCtx = new SettingsContext())
            {
                try
                {
                    // ExecuteDelete issues one DELETE in the database without loading entities. It
                    // returns true even when no row had this Id.
                    var t = fCtx.EventConnectors.Where(s => s.Id == this.Id).ExecuteDelete();
                }
                catch (Exception e)
                {
                    log.Error("Unable deleting event connector", e);
                    return false;
                }
            }
            return true;
        }
        public bool Save(ApplicationBaseX applicationBase)
        {
            using (SettingsContext fCtx = new SettingsContext())
            {
                using (var fTransaction = fCtx.Database.BeginTransaction())
                {
                    try
                    {
                        // When no row has this Id, the else branch inserts a new one.
                        var pEntity = fCtx.EventConnectors.Where(s => s.Id == this.Id).FirstOrDefault();
                        if (pEntity != null)
                        {
                            this.PopulateSQLiteEntity(pEntity);
                        }
                        else
                        {
                            pEntity = this.GetSQLiteEntity();
                            fCtx.EventConnectors.Add(pEntity);
                            // Only newly inserted connectors register the logger callback. The
                            // call runs before SaveChanges and the commit.
                            EventConnectorManager.SetLoggerCallback(applicationBase, _pluginId, _uniqueId, null); // Logger async abholen
                        }
                        fCtx.SaveChanges();
                        fTransaction.Commit();
                        // Id is copied back only after the commit; for an insert it is the key the
                        // database generated.
                        this.Id = pEntity.Id;
                    }
                    catch (Exception e)
                    {
                        // Any failure in the lookup, the save or the commit rolls back the
                        // transaction and reports false.
                        fTransaction.Rollback();
                        log.Error("Unable saving event connector", e);
                        return false;
                    }
                }
            }
            return true;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Without Application.Current no PropertyChanged is raised at all. Otherwise
            // Dispatcher.Invoke raises it synchronously on the UI thread, blocking the setter
            // until handlers finish.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                });
            }
        }
    }
}
