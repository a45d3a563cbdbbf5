using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PluginBase;

using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Database.ContactRepository;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Contacts
{
    /// <summary>
    /// The client's contact store. It replicates the configured contact sources (the built-in
    /// global and private phone books and the phone book plug-ins) into ContactRepository.db on
    /// their schedule and answers lookups by number, JID and text. The private phone book is the
    /// user's favourites.
    /// </summary>
    public class ContactRepository : IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void ReverseLookupCallback(object userData, List<ContactNextGeneration> contacts);

        public enum ContactRepositorySourceType
        {
            PhonebookDatabase
        }

        public enum ReplicationSchedule
        {
            Daily,
            Weekly,
            Monthly,
            Manually,
            Periodic
        }

        public enum ReplicationCyclicUnit
        {
            Minutes,
            Hours,
            Days
        }

        /// <summary>
        /// Bits of a source's capabilities (PhoneBookConnectorCaps).
        /// </summary>
        public static class Capabilities
        {
            public const int Edit = (int)PhoneBookConnectorCaps.CanAddEntry;
            public const int GetList = (int)PhoneBookConnectorCaps.HasGetList;
        }

        private readonly object _sync = new object();
        private List<ContactSource> _contactSources;
        private readonly ConcurrentDictionary<string, int> _capabilities = new ConcurrentDictionary<string, int>();
        private readonly ConcurrentDictionary<string, string> _initialsColors = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, bool> _runningReplications = new ConcurrentDictionary<string, bool>();
        private Timer _scheduleTimer;

        private ContactRepository() { }

        public static ContactRepository Instance()
        {
            return Singleton<ContactRepository>.Instance;
        }

        private static ApplicationBaseX App => ApplicationBaseX.Instance();

        /// <summary>
        /// Loads the contact sources, clears replication flags a previous run left set, and starts
        /// the schedule, which checks the sources at once and then every minute.
        /// </summary>
        public async Task InitAsync()
        {
            await Task.Run(() =>
            {
                foreach (var source in GetContactSources().Where(s => s.ReplicationRunning))
                {
                    source.ReplicationRunning = false;
                    source.Save();
                }
            });

            App.EVENTS.ContactSourceAdded += OnContactSourceAdded;
            App.EVENTS.ContactSourceDeleted += OnContactSourceDeleted;
            _scheduleTimer = new Timer(_ => ReplicateDueSources(), null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Stops the schedule and forgets the cached sources, capabilities and colours (logout).
        /// </summary>
        public void Dispose()
        {
            _scheduleTimer?.Dispose();
            _scheduleTimer = null;
            App.EVENTS.ContactSourceAdded -= OnContactSourceAdded;
            App.EVENTS.ContactSourceDeleted -= OnContactSourceDeleted;
            lock (_sync)
            {
                _contactSources = null;
            }
            _capabilities.Clear();
            _initialsColors.Clear();
        }

        #region Contact sources

        /// <summary>
        /// The configured sources, read once from Settings.db and then kept in step through the
        /// added and deleted events; the list returned is a copy.
        /// </summary>
        public List<ContactSource> GetContactSources()
        {
            lock (_sync)
            {
                _contactSources ??= Plugins.PhonebookConnectorManager.GetPhonebookConnectors().OrderBy(s => s.SortIndex).ToList();
                return new List<ContactSource>(_contactSources);
            }
        }

        public static ContactSource GetContactSource(string pluginId)
        {
            return Instance().GetContactSources().FirstOrDefault(s => s.PluginId == pluginId);
        }

        public ContactSource GetLocalContactSource(string uniqueId)
        {
            return GetContactSources().FirstOrDefault(s => s.UniqueId == uniqueId);
        }

        /// <summary>
        /// Sources the user can add: the built-in phone books and every loaded phone book plug-in.
        /// </summary>
        public async Task<List<ContactSource>> GetAvailablePhonebookSourcesAsync()
        {
            return await Task.Run(() =>
            {
                var result = new List<ContactSource>
                {
                    new ContactSource { PluginId = PhonebookGlobalStaticPlugin.PluginId, Name = PhonebookGlobalStaticPlugin.Instance().GetPluginName() },
                    new ContactSource { PluginId = PhonebookPrivateStaticPlugin.PluginId, Name = PhonebookPrivateStaticPlugin.Instance().GetPluginName() }
                };
                foreach (var plugin in App.PluginManager.GetPluginsForType(Plugin.PluginType.PhoneBookConnector).Values)
                {
                    result.Add(new ContactSource { PluginId = plugin.PluginId, Name = plugin.Name, Description = plugin.Description });
                }
                return result;
            });
        }

        /// <summary>
        /// A new source is active and replicated once a day.
        /// </summary>
        public static void SetContactSourceDefaultSettings(ContactSource contactSource)
        {
            contactSource.ReplicationSchedule = ReplicationSchedule.Daily;
            contactSource.ReplicationCyclicValue = 1;
            contactSource.ReplicationCyclicUnit = ReplicationCyclicUnit.Days;
            contactSource.Active = true;
        }

        /// <summary>
        /// Saves the source after the existing ones and replicates it at once when it is active.
        /// </summary>
        public void AddContactSource(ContactSource contactSource, ContactRepositorySourceType type)
        {
            contactSource.Type = type;
            contactSource.SortIndex = GetContactSources().Count;
            if (!contactSource.Save())
            {
                return;
            }
            App.EVENTS.RaiseContactSourcesChanged(EventArgs.Empty);
            if (contactSource.Active)
            {
                ManuallyReplicateSource(contactSource, App.ApplicationShutdowncancellationToken);
            }
        }

        private void OnContactSourceAdded(ContactSource contactSource)
        {
            lock (_sync)
            {
                if (_contactSources != null && !_contactSources.Any(s => s.UniqueId == contactSource.UniqueId))
                {
                    _contactSources.Add(contactSource);
                }
            }
        }

        private void OnContactSourceDeleted(string uniqueId)
        {
            lock (_sync)
            {
                _contactSources?.RemoveAll(s => s.UniqueId == uniqueId);
            }
            _capabilities.TryRemove(uniqueId, out _);
        }

        /// <summary>
        /// The PhoneBookConnectorCaps of the source's phone book, 0 for an unknown source.
        /// </summary>
        public int GetCapabilitiesForContactSourceFromCache(string uniqueId)
        {
            if (string.IsNullOrEmpty(uniqueId))
            {
                return 0;
            }
            if (_capabilities.TryGetValue(uniqueId, out int capabilities))
            {
                return capabilities;
            }
            var source = GetLocalContactSource(uniqueId);
            if (source == null)
            {
                return 0;
            }
            if (source.PluginId == PhonebookGlobalStaticPlugin.PluginId)
            {
                capabilities = PhonebookGlobalStaticPlugin.Instance().GetCapabilities();
            }
            else if (source.PluginId == PhonebookPrivateStaticPlugin.PluginId)
            {
                capabilities = PhonebookPrivateStaticPlugin.Instance().GetCapabilities();
            }
            else
            {
                capabilities = App.PluginManager.GetPlugin(source.PluginId)?.Capabilities ?? 0;
            }
            return _capabilities[uniqueId] = capabilities;
        }

        #endregion

        #region Replication

        public void ManuallyReplicateSource(ContactSource contactSource, CancellationToken cancellationToken)
        {
            if (contactSource != null)
            {
                Task.Run(() => ReplicateSourceAsync(contactSource, cancellationToken));
            }
        }

        /// <summary>
        /// Replicates the private phone book, which holds the favourites, if it is a source.
        /// </summary>
        public void ReplicateFavorites()
        {
            ManuallyReplicateSource(GetContactSource(PhonebookPrivateStaticPlugin.PluginId), App.ApplicationShutdowncancellationToken);
        }

        /// <summary>
        /// Due: an active source that never ran, or whose last run (a failed one included) is
        /// older than its schedule allows; manual sources never are.
        /// </summary>
        internal static bool IsDue(ContactSource source, DateTime now)
        {
            if (!source.Active || source.ReplicationSchedule == ReplicationSchedule.Manually)
            {
                return false;
            }
            var lastRun = source.LastRunFailed && source.LastRunFailedTimestamp > source.LastRun ? source.LastRunFailedTimestamp : source.LastRun;
            if (lastRun == DateTime.MinValue)
            {
                return true;
            }
            return source.ReplicationSchedule switch
            {
                ReplicationSchedule.Daily => lastRun.Date < now.Date,
                ReplicationSchedule.Weekly => lastRun.AddDays(7) <= now,
                ReplicationSchedule.Monthly => lastRun.AddMonths(1) <= now,
                ReplicationSchedule.Periodic => source.ReplicationCyclicUnit switch
                {
                    ReplicationCyclicUnit.Minutes => lastRun.AddMinutes(source.ReplicationCyclicValue),
                    ReplicationCyclicUnit.Hours => lastRun.AddHours(source.ReplicationCyclicValue),
                    _ => lastRun.AddDays(source.ReplicationCyclicValue)
                } <= now,
                _ => false
            };
        }

        private void ReplicateDueSources()
        {
            try
            {
                foreach (var source in GetContactSources().Where(s => IsDue(s, DateTime.Now)))
                {
                    ManuallyReplicateSource(source, App.ApplicationShutdowncancellationToken);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable checking the replication schedule", e);
            }
        }

        /// <summary>
        /// One replication per source at a time. The source's contacts are replaced only when its
        /// phone book delivered its whole list; otherwise the run is marked as failed.
        /// </summary>
        private async Task ReplicateSourceAsync(ContactSource source, CancellationToken cancellationToken)
        {
            if (!_runningReplications.TryAdd(source.UniqueId, true))
            {
                return;
            }
            source.ReplicationRunning = true;
            App.EVENTS.RaiseCloneUpdate(source);
            try
            {
                var entries = await GetEntriesAsync(source, cancellationToken);
                if (entries == null)
                {
                    throw new InvalidOperationException("No contact list from plug-in " + source.PluginId);
                }
                cancellationToken.ThrowIfCancellationRequested();
                source.ContactCount = ContactRepositoryController.ReplaceContacts(source.UniqueId, entries);
                source.LastRun = DateTime.Now;
                source.LastRunFailed = false;
            }
            catch (Exception e)
            {
                log.Error("Replication of contact source " + source.UniqueId + " failed", e);
                source.LastRunFailed = true;
                source.LastRunFailedTimestamp = DateTime.Now;
            }
            finally
            {
                source.ReplicationRunning = false;
                _runningReplications.TryRemove(source.UniqueId, out _);
                source.Save();
                App.EVENTS.RaiseCloneUpdate(source);
                App.EVENTS.RaiseContactRepositoryChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The whole list of the source's phone book, or null on an error. Plug-ins deliver it in
        /// chunks, the last one empty.
        /// </summary>
        private static async Task<List<PhonebookEntry>> GetEntriesAsync(ContactSource source, CancellationToken cancellationToken)
        {
            if (source.PluginId == PhonebookGlobalStaticPlugin.PluginId)
            {
                return await PhonebookGlobalStaticPlugin.Instance().GetListAsync(true, cancellationToken);
            }
            if (source.PluginId == PhonebookPrivateStaticPlugin.PluginId)
            {
                return await PhonebookPrivateStaticPlugin.Instance().GetListAsync(true, cancellationToken);
            }
            var manager = App.PluginManager.PhonebookPluginManager;
            var entries = manager.GetList(source.PluginId, source.UniqueId, true);
            var chunk = entries;
            while (chunk?.Count > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                chunk = manager.GetList(source.PluginId, source.UniqueId, false);
                if (chunk == null)
                {
                    return null;
                }
                entries.AddRange(chunk);
            }
            return entries;
        }

        public async Task DeleteItemsAsync(string uniqueId)
        {
            await Task.Run(() =>
            {
                try
                {
                    ContactRepositoryController.DeleteContacts(uniqueId);
                }
                catch (Exception e)
                {
                    log.Error("Unable deleting contacts", e);
                }
            });
            App.EVENTS.RaiseContactRepositoryChanged(EventArgs.Empty);
        }

        #endregion

        #region Lookups

        private static string ToE164(string number)
        {
            return Formatter.FormatPhonenumberE164(number, App.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0, false);
        }

        /// <summary>
        /// Contacts with the number in any format; null for a blank number or on an error.
        /// </summary>
        public List<ContactNextGeneration> FindForNumber(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return null;
            }
            try
            {
                return ContactRepositoryController.FindForNumber(ToE164(number));
            }
            catch (Exception e)
            {
                log.Error("Unable finding contacts for number", e);
                return null;
            }
        }

        /// <summary>
        /// Looks the number up in the background and hands the result with the user data to the
        /// callback.
        /// </summary>
        public void FindForNumberInBackground(string number, object userData, ReverseLookupCallback callback)
        {
            Task.Run(() => callback?.Invoke(userData, FindForNumber(number)));
        }

        /// <summary>
        /// Contacts with the JID; with checkJidUser also those holding the JID's user part as a
        /// number (a colleague's extension). The callback, if given, gets the result too. Null for
        /// an invalid JID or on an error.
        /// </summary>
        public async Task<List<ContactNextGeneration>> FindForJidAsync(Jid jid, object userData = null, ReverseLookupCallback callback = null, bool checkJidUser = false)
        {
            var contacts = await Task.Run(() =>
            {
                if (jid == null || !jid.IsValid())
                {
                    return null;
                }
                try
                {
                    var result = ContactRepositoryController.FindForJid(jid.Bare);
                    if (checkJidUser)
                    {
                        var byNumber = FindForNumber(jid.User) ?? new List<ContactNextGeneration>();
                        result.AddRange(byNumber.Where(c => !result.Any(r => r.Id == c.Id)));
                    }
                    return result;
                }
                catch (Exception e)
                {
                    log.Error("Unable finding contacts for jid", e);
                    return null;
                }
            });
            callback?.Invoke(userData, contacts);
            return contacts;
        }

        /// <summary>
        /// Contacts matching every word of the text, stored ones and those of active plug-ins that
        /// cannot deliver a list and are searched directly. Empty for a blank text, null on an
        /// error.
        /// </summary>
        public async Task<List<ContactNextGeneration>> FindAsync(string text)
        {
            return await Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return new List<ContactNextGeneration>();
                }
                try
                {
                    var result = ContactRepositoryController.Find(text);
                    foreach (var source in GetContactSources().Where(s => s.Active && App.PluginManager.GetPlugin(s.PluginId) != null &&
                        (GetCapabilitiesForContactSourceFromCache(s.UniqueId) & Capabilities.GetList) == 0))
                    {
                        foreach (var entry in App.PluginManager.PhonebookPluginManager.Search(source.PluginId, source.UniqueId, text) ?? new List<PhonebookEntry>())
                        {
                            entry.SourceId = source.UniqueId;
                            result.Add(entry.PhonebookEntry2Contact());
                        }
                    }
                    return result;
                }
                catch (Exception e)
                {
                    log.Error("Unable finding contacts", e);
                    return null;
                }
            });
        }

        public async Task<List<ContactNextGeneration>> GetContactsAsync(string sortBy)
        {
            return await Task.Run(() => ContactRepositoryController.GetContacts(null, sortBy));
        }

        /// <summary>
        /// The contacts of the private phone book; empty when it is no source.
        /// </summary>
        public async Task<List<ContactNextGeneration>> GetFavoritesAsync()
        {
            var source = GetContactSource(PhonebookPrivateStaticPlugin.PluginId);
            if (source == null)
            {
                return new List<ContactNextGeneration>();
            }
            return await Task.Run(() => ContactRepositoryController.GetContacts(source.UniqueId, "lastname"));
        }

        /// <summary>
        /// The DATEV Adressaten and Institutionen with the number, from the DATEV controller's
        /// index; null when DATEV is not used or nothing matches.
        /// </summary>
        public List<ContactNextGeneration> FindDatevAdressat(string number)
        {
            var datevController = App.DatevController;
            if (datevController == null || !datevController.LookupAdressat(ToE164(number), out var adressaten, out var institutionen))
            {
                return null;
            }
            return (adressaten ?? new List<Models.Datev.Adressat>()).Select(a => ToDatevContact(a, Datev.DatevHelper.DATASOURCE_ADRESSATEN))
                .Concat((institutionen ?? new List<Models.Datev.Institution>()).Select(i => ToDatevContact(i, Datev.DatevHelper.DATASOURCE_INSTITUTIONEN))).ToList();
        }

        private static ContactNextGeneration ToDatevContact(Models.Datev.Contact datevContact, string dataSource)
        {
            return new ContactNextGeneration(0)
            {
                Lastname = datevContact.ToString(),
                Source = DataSourceType.Datev,
                DatevAdressatId = datevContact.Id,
                DatevAdressatName = datevContact.Name,
                DatevDataSource = dataSource
            };
        }

        #endregion

        #region Editing

        /// <summary>
        /// Writes the contact to its phone book first when that one can be edited (the private
        /// phone book or a plug-in), then stores it; false when the phone book refused it.
        /// </summary>
        public async Task<bool> SaveContactAsync(ContactNextGeneration contact)
        {
            try
            {
                var source = GetLocalContactSource(contact.SourceId);
                if (source != null && (GetCapabilitiesForContactSourceFromCache(source.UniqueId) & Capabilities.Edit) == Capabilities.Edit)
                {
                    var entry = contact.Contact2PhonebookEntry();
                    PhonebookEntry saved;
                    if (source.PluginId == PhonebookPrivateStaticPlugin.PluginId)
                    {
                        saved = await PhonebookPrivateStaticPlugin.Instance().SaveEntryAsync(entry, App.ApplicationShutdowncancellationToken);
                    }
                    else if (string.IsNullOrWhiteSpace(contact.OriginalId))
                    {
                        saved = App.PluginManager.PhonebookPluginManager.CreateEntry(source.PluginId, source.UniqueId, entry);
                    }
                    else
                    {
                        saved = App.PluginManager.PhonebookPluginManager.UpdateEntry(source.PluginId, source.UniqueId, entry) ? entry : null;
                    }
                    if (saved == null)
                    {
                        log.Error("Contact source " + source.UniqueId + " refused the contact");
                        return false;
                    }
                    contact.OriginalId = saved.Id;
                }
                await Task.Run(() => ContactRepositoryController.SaveContact(contact));
                App.EVENTS.RaiseContactRepositoryChanged(EventArgs.Empty);
                return true;
            }
            catch (Exception e)
            {
                log.Error("Unable saving contact", e);
                return false;
            }
        }

        /// <summary>
        /// Deletes the contact in its phone book when that one can be edited, then here.
        /// </summary>
        public async Task<bool> DeleteContactAsync(ContactNextGeneration contact)
        {
            try
            {
                var source = GetLocalContactSource(contact.SourceId);
                if (source != null && (GetCapabilitiesForContactSourceFromCache(source.UniqueId) & Capabilities.Edit) == Capabilities.Edit)
                {
                    if (!int.TryParse(contact.OriginalId, out int id))
                    {
                        return false;
                    }
                    bool deleted = source.PluginId == PhonebookPrivateStaticPlugin.PluginId
                        ? await PhonebookPrivateStaticPlugin.Instance().DeleteEntryAsync(id, App.ApplicationShutdowncancellationToken)
                        : App.PluginManager.PhonebookPluginManager.DeleteEntry(source.PluginId, source.UniqueId, id);
                    if (!deleted)
                    {
                        return false;
                    }
                }
                await Task.Run(() => ContactRepositoryController.DeleteContact(contact.Id));
                App.EVENTS.RaiseContactRepositoryChanged(EventArgs.Empty);
                return true;
            }
            catch (Exception e)
            {
                log.Error("Unable deleting contact", e);
                return false;
            }
        }

        #endregion

        #region Initials colours

        public string GetInitialsColor(string text)
        {
            return text != null && _initialsColors.TryGetValue(text, out string color) ? color : null;
        }

        public void AddInitialsColor(string text, string color)
        {
            if (text != null)
            {
                _initialsColors[text] = color;
            }
        }

        #endregion
    }
}
