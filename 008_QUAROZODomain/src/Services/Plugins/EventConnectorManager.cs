/*
 * Manages event connector entries stored in the settings database and the event plug-ins behind
 * them. Entries are read fresh from SettingsContext on every query. InitEventConnectors first
 * migrates legacy URL, silent URL and TANSS settings into entries when none exist, then starts
 * each active entry's plug-in with a logger callback and host variables. The Notify methods push
 * call, presence and lifecycle events to every active entry on a background task, and
 * ExitEventConnectors shuts active plug-ins down. A static map from context to log file path,
 * filled by SetLoggerCallback, decides whether DefaultLoggerCallBack writes to a file or to the
 * debug log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using EventConnector = QUAROZO.Domain.Models.Plugins.EventConnector;

namespace QUAROZO.Domain.Services.Plugins
{
    public class EventConnectorManager
    {
        /// <summary>
        /// The private constructor leaves Instance() and Singleton as the only way to get an
        /// object; most members are static, and only the Notify methods need that instance.
        /// </summary>
        private EventConnectorManager() { }

        public static EventConnectorManager Instance()
        {
            return Singleton<EventConnectorManager>.Instance;
        }

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #region Zugriff auf Status der Einträge
        /// <summary>
        /// Builds one domain EventConnector per database row. Returns null, not an empty list, when
        /// the set is null or loading throws, so callers must check for null; an empty table gives
        /// an empty list.
        /// </summary>
        public static List<EventConnector> GetEventConnectors()
        {
            List<EventConnector> ret = new List<EventConnector>();
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    var dbeventconnectors = db.EventConnectors;
                    if (dbeventconnectors == null)
                    {
                        return null;
                    }
                    foreach (var eventconnector in dbeventconnectors)
                    {
                        EventConnector _eventconnector = new EventConnector(eventconnector);
                        ret.Add(_eventconnector);
                    }
                    return ret;
                }
                catch (Exception)
                {
                    log.Error("Error loading event connectors");
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns -1 when the query throws, so callers that test for 0 skip their first-run work
        /// on a database error instead of treating the table as empty.
        /// </summary>
        public static int GetEventConnectorCount()
        {
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    return db.EventConnectors.Count();
                }
                catch (Exception ex)
                {
                    log.Error("Error getting event connector count", ex);
                    return -1;
                }
            }
        }
        #endregion
        #region Steuernde Funktionen

        /// <summary>
        /// Initialisieren
        /// </summary>
        public static void InitEventConnectors(ApplicationBaseX applicationBase, string language)
        {
            // Migration runs before loading, so entries it creates are started in the same pass.
            MigrateLegacyConnectorSettings(applicationBase);
            var eventConnectors = GetEventConnectors();
            if (eventConnectors != null)
            {
                foreach (var item in eventConnectors)
                {
                    // Inactive entries get neither a logger callback nor Init, so their plug-ins
                    // are not started here.
                    if (item.Active)
                    {
                        // The logger callback is installed before Init, so it is already in place
                        // when the plug-in is initialised.
                        SetLoggerCallback(applicationBase, item.PluginId, item.UniqueId);

                        // Host variables handed to the plug-in are the UI language and the integer
                        // setting SettingMaxInternLength, read again for each entry.
                        Dictionary<string, object> hostVariables = new Dictionary<string, object>()
                        {
                            { "language", language },
                            { "maxInternLength", applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) },
                        };

                        applicationBase.PluginManager.EventPluginManager.Init(item.PluginId, item.UniqueId, hostVariables);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a single entry without checking Active; AddedEventConnectorActions calls it only
        /// for active entries.
        /// </summary>
        public static void InitEventConnector(ApplicationBaseX applicationBase, EventConnector eventConnector, string language)
        {
            SetLoggerCallback(applicationBase, eventConnector.PluginId, eventConnector.UniqueId);


            Dictionary<string, object> hostVariables = new Dictionary<string, object>()
            {
                { "language", language },
                { "maxInternLength", applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) },
            };

            applicationBase.PluginManager.EventPluginManager.Init(eventConnector.PluginId, eventConnector.UniqueId, hostVariables);
        }

        /// <summary>
        /// Prepares a newly created entry. When the plug-in is known, Active is taken from its
        /// capabilities and settings may be initialised. When GetPlugin returns null, the entry
        /// keeps the Active value it already had and no settings are initialised.
        /// </summary>
        public static void AddedEventConnectorActions(ApplicationBaseX applicationBase, EventConnector eventConnector)
        {
            var pluginInfo = applicationBase.PluginManager.GetPlugin(eventConnector.PluginId);
            if (pluginInfo != null)
            {
                // Capabilities is read as EventConnectorCaps flags, so HasFlag checks individual
                // bits. For example, a value holding both IsDefaultActive and
                // InitialzeSettingsWhenCreated triggers both branches.
                var capabilities = (PluginBase.EventConnectorCaps)pluginInfo.Capabilities;
                // This overwrites any Active value the caller set on the entry.
                eventConnector.Active = capabilities.HasFlag(PluginBase.EventConnectorCaps.IsDefaultActive);

                if (capabilities.HasFlag(PluginBase.EventConnectorCaps.InitialzeSettingsWhenCreated))
                {
                    applicationBase.PluginManager.EventPluginManager.InitialzeSettings(eventConnector.PluginId, eventConnector.UniqueId);
                }
            }
            // Only active entries are started, and the language falls back to deu when the
            // language setting returns null.
            if (eventConnector.Active)
            {
                InitEventConnector(applicationBase, eventConnector, applicationBase.Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu");
            }
        }

        /// <summary>
        /// Beenden
        /// </summary>
        public static void ExitEventConnectors(ApplicationBaseX applicationBase)
        {
            // Entries are read again from the database, so Exit reaches the entries that are
            // active now, not the ones that were active at start; a null list means nothing is
            // exited.
            var eventConnectors = GetEventConnectors();
            if (eventConnectors != null)
            {
                foreach (var item in eventConnectors)
                {
                    if (item.Active)
                    {
                        applicationBase.PluginManager.EventPluginManager.Exit(item.PluginId, item.UniqueId);
                    }
                }
            }
        }
        public static void ExitEventConnector(ApplicationBaseX applicationBase, EventConnector eventConnector)
        {
            // This matches InitEventConnectors, which starts only active entries.
            if (eventConnector.Active)
            {
                applicationBase.PluginManager.EventPluginManager.Exit(eventConnector.PluginId, eventConnector.UniqueId);
            }
        }
        #endregion
        #region anzeigende Funktionen
        /// <summary>
        /// Each Notify method selects a case in NotifyAsync by a method name string. The string
        /// must match the switch label exactly, or the event reaches no plug-in.
        /// </summary>
        public async Task NotifyIncomingCallAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorCallInfo callInfo)
        {
            await NotifyAsync(applicationBase, "OnIncomingCall", callInfo);
        }

        public async Task NotifyOutgoingCallAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorCallInfo callInfo)
        {
            await NotifyAsync(applicationBase, "OnOutgoingCall", callInfo);
        }

        public async Task NotifyEstablishedCallAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorCallInfo callInfo)
        {
            await NotifyAsync(applicationBase, "OnEstablishedCall", callInfo);
        }

        public async Task NotifyClearedCallAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorCallInfo callInfo)
        {
            await NotifyAsync(applicationBase, "OnClearedCall", callInfo);
        }

        public async Task NotifyCancelledRingingAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorCallInfo callInfo)
        {
            await NotifyAsync(applicationBase, "OnCancelledRinging", callInfo);
        }

        public async Task NotifyPresenceStateChangedAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorPresenceInfo presenceInfo)
        {
            await NotifyAsync(applicationBase, "OnPresenceStateChanged", presenceInfo);
        }

        public async Task NotifyMyPresenceStateChangedAsync(ApplicationBaseX applicationBase, PluginBase.EventConnectorPresenceInfo presenceInfo)
        {
            await NotifyAsync(applicationBase, "OnMyPresenceStateChanged", presenceInfo);
        }

        /// <summary>
        /// Lifecycle events carry no payload, so null is passed as info.
        /// </summary>
        public async Task NotifyStartUpAsync(ApplicationBaseX applicationBase)
        {
            await NotifyAsync(applicationBase, "OnStartUp", null);
        }

        public async Task NotifyShutDownAsync(ApplicationBaseX applicationBase)
        {
            await NotifyAsync(applicationBase, "OnShutDown", null);
        }
        /// <summary>
        /// Runs on a thread-pool task and re-reads the entries for every event, so a change to
        /// Active takes effect from the next event on. Connectors are notified one after another.
        /// Each call has its own try block, so a failing plug-in is logged and the rest are still
        /// notified. The outer catch keeps the returned task from faulting.
        /// </summary>
        private async Task NotifyAsync(ApplicationBaseX applicationBase, string method, object info)
        {
            await Task.Run(() =>
            {
                try
                {
                    List<EventConnector> eventConnectors = GetEventConnectors();
                    if (eventConnectors != null)
                    {
                        foreach (EventConnector connector in eventConnectors)
                        {
                            if (connector.Active)
                            {
                                try
                                {
                                    // info is cast with as, so a payload of the wrong type reaches
                                    // the plug-in as null instead of throwing, and a method name
                                    // with no matching case does nothing.
                                    switch (method)
                                    {
                                        case "OnIncomingCall":
                                            applicationBase.PluginManager.EventPluginManager.OnIncomingCall(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorCallInfo));
                                            break;
                                        case "OnOutgoingCall":
                                            applicationBase.PluginManager.EventPluginManager.OnOutgoingCall(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorCallInfo));
                                            break;
                                        case "OnEstablishedCall":
                                            applicationBase.PluginManager.EventPluginManager.OnEstablishedCall(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorCallInfo));
                                            break;
                                        case "OnClearedCall":
                                            applicationBase.PluginManager.EventPluginManager.OnClearedCall(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorCallInfo));
                                            break;
                                        case "OnCancelledRinging":
                                            applicationBase.PluginManager.EventPluginManager.OnCancelledRinging(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorCallInfo));
                                            break;
                                        case "OnPresenceStateChanged":
                                            applicationBase.PluginManager.EventPluginManager.OnPresenceStateChanged(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorPresenceInfo));
                                            break;
                                        case "OnMyPresenceStateChanged":
                                            applicationBase.PluginManager.EventPluginManager.OnMyPresenceStateChanged(connector.PluginId, connector.UniqueId, (info as PluginBase.EventConnectorPresenceInfo));
                                            break;
                                        case "OnStartUp":
                                            applicationBase.PluginManager.EventPluginManager.OnStartUp(connector.PluginId, connector.UniqueId);
                                            break;
                                        case "OnShutDown":
                                            applicationBase.PluginManager.EventPluginManager.OnShutDown(connector.PluginId, connector.UniqueId);
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error($"Error notifying event connector {connector.Name} with ID {connector.UniqueId} about incoming call", ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error getting plugins", ex);
                }
            });
        }
        #endregion

        /// <summary>
        /// Maps a logger context to the log file path its plug-in reported; when called from this
        /// class, the context is the entry's UniqueId. The map is static and shared by all entries,
        /// and this class never removes keys.
        /// </summary>
        private static Dictionary<string, string> s_customLogFilePaths = new Dictionary<string, string>();
        /// <summary>
        /// Installs a logger callback for the plug-in under the given context. Returns the path
        /// reported by the event plug-in manager, or an empty string when the plug-in is unknown or
        /// the call throws. Only the first non-blank path for a context is kept; a later, different
        /// path for the same context is ignored.
        /// </summary>
        public static string SetLoggerCallback(ApplicationBaseX applicationBase, string pluginId, string context, PluginBase.Plugin.LoggerCallBack callback = null)
        {
            string ret = string.Empty;
            if (callback == null)
            {
                // Without an explicit callback, DefaultLoggerCallBack is used, and it reads the
                // path stored below.
                callback = DefaultLoggerCallBack;
            }

            try
            {
                PluginBase.PluginInfo info = applicationBase.PluginManager.GetPlugin(pluginId);
                if (info != null)
                {
                    ret = applicationBase.PluginManager.EventPluginManager.SetLoggerCallback(info.PluginId, context, callback);

                    if (!string.IsNullOrWhiteSpace(ret) && !s_customLogFilePaths.ContainsKey(context))
                    {
                        s_customLogFilePaths.Add(context, ret);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("pluginId: " + pluginId + ", context: " + context, ex);
            }

            return ret;
        }

        /// <summary>
        /// Appends to the context's file when a path is stored for it, and otherwise writes to the
        /// debug log; a line goes to one or the other, never both. With a stored path, each line is
        /// DateTime.Now in the current culture's default format, three spaces, then the text.
        /// </summary>
        public static void DefaultLoggerCallBack(string context, string logText)
        {
            string filePath;
            if (s_customLogFilePaths.TryGetValue(context, out filePath))
            {
                try
                {
                    // The file is opened, written and closed for each line, so no handle is kept
                    // between calls, and any error while writing is swallowed.
                    var writer = System.IO.File.AppendText(filePath);
                    writer.WriteLine(DateTime.Now + "   " + logText);
                    writer.Close();
                }
                catch
                {
                    // Keine Aktion nötig wenn das Logging nicht geht
                }
                // Returning here keeps file-bound text out of the debug log, even when the file
                // write failed.
                return;
            }

            log.Debug(logText);
        }

        /// <summary>
        /// Creates one entry per event-connector plug-in, and only when the table holds no entries;
        /// a count of -1 from a database error also skips this step.
        /// </summary>
        public static void InitialLoadEventConnectors(ApplicationBaseX applicationBase)
        {
            if (GetEventConnectorCount() == 0)
            {
                var plugins = applicationBase.PluginManager.Plugins.Values.ToList();
                foreach (var plugin in plugins)
                {
                    if (plugin.Type == PluginBase.Plugin.PluginType.EventConnector)
                    {
                        // The entry starts with only the plug-in's id and name.
                        // AddedEventConnectorActions then sets Active from the capabilities and
                        // may start the plug-in, all before Save stores the entry.
                        EventConnector eventConnector = new EventConnector
                        {
                            PluginId = plugin.PluginId,
                            Name = plugin.Name
                        };

                        AddedEventConnectorActions(ApplicationBaseX.Instance(), eventConnector);
                        eventConnector.Save(applicationBase);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the plug-in's icon bytes, or null when no plug-in has that id.
        /// </summary>
        public static byte[] GetIcon(string pluginId)
        {
            PluginBase.PluginInfo info = ApplicationBaseX.Instance().PluginManager.GetPlugin(pluginId);
            if (info != null)
            {
                return info.Icon;
            }
            return null;
        }

        /// <summary>
        /// Runs only while the table is empty, so once any entry exists, including one created
        /// here, later calls do nothing. The three legacy blocks are independent. Each block whose
        /// settings exist yields one saved entry with a fixed plug-in id and its own registry key.
        /// </summary>
        public static void MigrateLegacyConnectorSettings(ApplicationBaseX applicationBase)
        {
            if (GetEventConnectorCount() == 0)
            {
                var urlEventConnectorSettings = LegacySettingsHandler.Instance()._urlEventConnectorSetting;
                if (urlEventConnectorSettings != null)
                {
                    var urlEventConnector = new EventConnector();
                    urlEventConnector.Name = "URL Eventconnector";
                    urlEventConnector.PluginId = "3A7BC8D4-52A2-4D75-B2EF-97EF2531BAD8";
                    urlEventConnector.Active = urlEventConnectorSettings.active;
                    // The entry is saved before any registry work, so it stays in the database
                    // even if writing its settings below fails and is only logged.
                    urlEventConnector.Save(applicationBase);

                    // The key lives under HKEY_CURRENT_USER at RegistryPathClientBaseBase, then
                    // the connector's folder name, a backslash and the entry's UniqueId, giving
                    // each entry its own settings key.
                    string path = Constants.RegistryPathClientBaseBase + "URLEventConnector\\" + urlEventConnector.UniqueId;
                    // Key creation sits outside the try, so an exception here propagates to the
                    // caller; only opening the key and writing values are caught.
                    RegistryUtils.RegistryCreateKey(Microsoft.Win32.Registry.CurrentUser, path);
                    try
                    {
                        // The key is opened writable, since every following step writes a value
                        // into it.
                        using (var urlEventConnectorSettingsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, true))
                        {
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "cleared", urlEventConnectorSettings.Cleared);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "established", urlEventConnectorSettings.Established);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "incoming", urlEventConnectorSettings.Incoming);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "missed", urlEventConnectorSettings.Missed);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "outgoing", urlEventConnectorSettings.Outgoing);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "minimumDuration", urlEventConnectorSettings.MinimumDuration);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "numberFormat", urlEventConnectorSettings.NumberFormat);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "onlyExternOutgoing", urlEventConnectorSettings.OnlyExternOutgoing);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "onlyExternMissed", urlEventConnectorSettings.OnlyExternMissed);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "onlyExternIncoming", urlEventConnectorSettings.OnlyExternIncoming);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "onlyExternEstablished", urlEventConnectorSettings.OnlyExternEstablished);
                            RegistryUtils.WriteValue(urlEventConnectorSettingsKey, "onlyExternCleared", urlEventConnectorSettings.OnlyExternCleared);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error migrating UrlEventConnector", ex);
                    }
                }

                // Same steps as the URL block, with the same call filters plus user name and user
                // number.
                var silentUrlEventConnectorSettings = LegacySettingsHandler.Instance()._silentUrlEventConnectorSetting;
                if (silentUrlEventConnectorSettings != null)
                {
                    var silentUrlEventConnector = new EventConnector();
                    silentUrlEventConnector.Name = "Silent URL Connector";
                    silentUrlEventConnector.PluginId = "935FB7B9-DB92-4B86-BDC2-329D005F6D68";
                    silentUrlEventConnector.Active = silentUrlEventConnectorSettings.active;
                    silentUrlEventConnector.Save(applicationBase);

                    string path = Constants.RegistryPathClientBaseBase + "SilentUrlEventConnector\\" + silentUrlEventConnector.UniqueId;
                    RegistryUtils.RegistryCreateKey(Microsoft.Win32.Registry.CurrentUser, path);
                    try
                    {
                        using (var silentUrlEventConnectorSettingsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, true))
                        {
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "cleared", silentUrlEventConnectorSettings.Cleared);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "established", silentUrlEventConnectorSettings.Established);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "incoming", silentUrlEventConnectorSettings.Incoming);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "missed", silentUrlEventConnectorSettings.Missed);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "outgoing", silentUrlEventConnectorSettings.Outgoing);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "minimumDuration", silentUrlEventConnectorSettings.MinimumDuration);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "numberFormat", silentUrlEventConnectorSettings.NumberFormat);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "onlyExternOutgoing", silentUrlEventConnectorSettings.OnlyExternOutgoing);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "onlyExternMissed", silentUrlEventConnectorSettings.OnlyExternMissed);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "onlyExternIncoming", silentUrlEventConnectorSettings.OnlyExternIncoming);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "onlyExternEstablished", silentUrlEventConnectorSettings.OnlyExternEstablished);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "onlyExternCleared", silentUrlEventConnectorSettings.OnlyExternCleared);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "userName", silentUrlEventConnectorSettings.Username);
                            RegistryUtils.WriteValue(silentUrlEventConnectorSettingsKey, "userNumber", silentUrlEventConnectorSettings.Usernumber);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error migrating SilentUrlEventConnector", ex);
                    }
                }

                // Same pattern, but it writes four values: mitarbeiterID, number format, URL and
                // TLS version.
                var tanssEventConnectorSettings = LegacySettingsHandler.Instance()._tanssEventConnectorSettingSetting;
                if (tanssEventConnectorSettings != null)
                {
                    var tanssEventConnector = new EventConnector();
                    tanssEventConnector.Name = "TANSS Eventconnector";
                    tanssEventConnector.PluginId = "13E5A786-0AA7-4BA6-8F69-F034B3471914";
                    tanssEventConnector.Active = tanssEventConnectorSettings.active;
                    tanssEventConnector.Save(applicationBase);

                    string path = Constants.RegistryPathClientBaseBase + "TANSSEventConnector\\" + tanssEventConnector.UniqueId;
                    RegistryUtils.RegistryCreateKey(Microsoft.Win32.Registry.CurrentUser, path);
                    try
                    {
                        using (var tanssEventConnectorSettingsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, true))
                        {
                            RegistryUtils.WriteValue(tanssEventConnectorSettingsKey, "mitarbeiterID", tanssEventConnectorSettings.MitarbeiterID);
                            RegistryUtils.WriteValue(tanssEventConnectorSettingsKey, "numberFormat", tanssEventConnectorSettings.NumberFormat);
                            RegistryUtils.WriteValue(tanssEventConnectorSettingsKey, "tanssUrl", tanssEventConnectorSettings.TanssUrl);
                            RegistryUtils.WriteValue(tanssEventConnectorSettingsKey, "tlsVersion", tanssEventConnectorSettings.TlsVersion);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error migrating TanssEventConnector", ex);
                    }
                }
            }
        }
    }
}
