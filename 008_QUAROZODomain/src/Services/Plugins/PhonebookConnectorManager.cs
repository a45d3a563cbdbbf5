/*
 * Manages phonebook connector entries, the contact sources kept in the settings database, and the
 * phonebook plug-ins behind them. InitPhonebookConnectors starts each active source returned by
 * ContactRepository, giving it a logger callback and host variables. ExitPhonebookConnectors stops
 * the sources read from the database. SetLoggerCallback keeps a context-to-path map in the same
 * way as the event connector manager, while DefaultLoggerCallBack here writes only to the debug
 * log.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using ContactSource = QUAROZO.Domain.Models.Contacts.ContactSource;

namespace QUAROZO.Domain.Services.Plugins
{
    public class PhonebookConnectorManager
    {
        private PhonebookConnectorManager() { }

        public static PhonebookConnectorManager Instance()
        {
            return Singleton<PhonebookConnectorManager>.Instance;
        }

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #region Zugriff auf Status der Einträge
        /// <summary>
        /// Returns an empty list, not null, when the set is null or loading throws, and it logs the
        /// error without the exception.
        /// </summary>
        public static List<ContactSource> GetPhonebookConnectors()
        {
            List<ContactSource> ret = new List<ContactSource>();
            using (SettingsContext db = new SettingsContext())
            {
                try
                {
                    var dbPhonebookConnectors = db.ContactSources;
                    if (dbPhonebookConnectors == null)
                    {
                        return ret;
                    }
                    foreach (var phonebookConnector in dbPhonebookConnectors)
                    {
                        ContactSource _phonebookConnector = new ContactSource(phonebookConnector);
                        ret.Add(_phonebookConnector);
                    }
                    return ret;
                }
                catch (Exception)
                {
                    log.Error("Error loading contact sources");
                    return ret;
                }
            }
        }
        #endregion
        #region Steuernde Funktionen

        /// <summary>
        /// Initialisieren
        /// </summary>
        public static void InitPhonebookConnectors(ApplicationBaseX applicationBase, string language)
        {
            // Sources come from ContactRepository rather than from GetPhonebookConnectors, and a
            // null result counts as no sources.
            var contactSources = ContactRepository.Instance().GetContactSources() ?? new List<ContactSource>();
            foreach (var item in contactSources)
            {
                if (item.Active)
                {
                    // Only active sources get a logger callback and Init; each one gets its own
                    // host variable dictionary with the language and SettingMaxInternLength.
                    SetLoggerCallback(applicationBase, item.PluginId, item.UniqueId);

                    Dictionary<string, object> hostVariables = new Dictionary<string, object>()
                    {
                        { "language", language },
                        { "maxInternLength", applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) },
                    };

                    applicationBase.PluginManager.PhonebookPluginManager.Init(item.PluginId, item.UniqueId, hostVariables);
                }
            }
        }

        /// <summary>
        /// Starts a single source without checking Active, so the caller decides whether the source
        /// should run.
        /// </summary>
        public static void InitPhonebookConnector(ApplicationBaseX applicationBase, ContactSource contactSource, string language)
        {
            SetLoggerCallback(applicationBase, contactSource.PluginId, contactSource.UniqueId);

            Dictionary<string, object> hostVariables = new Dictionary<string, object>()
            {
                { "language", language },
                { "maxInternLength", applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) },
            };

            applicationBase.PluginManager.PhonebookPluginManager.Init(contactSource.PluginId, contactSource.UniqueId, hostVariables);
        }

        /// <summary>
        /// Beenden
        /// </summary>
        public static void ExitPhonebookConnectors(ApplicationBaseX applicationBase)
        {
            // Exit is called for every stored source, active or not, while ExitPhonebookConnector
            // checks Active first.
            var contactSources = GetPhonebookConnectors();
            if (contactSources != null)
            {
                foreach (var item in contactSources)
                {
                    applicationBase.PluginManager.PhonebookPluginManager.Exit(item.PluginId, item.UniqueId);
                }
            }
        }

        public static void ExitPhonebookConnector(ApplicationBaseX applicationBase, ContactSource contactSource)
        {
            if (contactSource.Active)
            {
                applicationBase.PluginManager.PhonebookPluginManager.Exit(contactSource.PluginId, contactSource.UniqueId);
            }
        }
        #endregion

        /// <summary>
        /// Context-to-path map filled by SetLoggerCallback. It is separate from the event connector
        /// manager's map, so the same context can appear in both.
        /// </summary>
        private static Dictionary<string, string> s_customLogFilePaths = new Dictionary<string, string>();
        /// <summary>
        /// Returns the path reported by the phonebook plug-in manager, or an empty string when the
        /// plug-in is unknown or the call throws. Only the first non-blank path per context is
        /// stored.
        /// </summary>
        public static string SetLoggerCallback(ApplicationBaseX applicationBase, string pluginId, string context, PluginBase.Plugin.LoggerCallBack callback = null)
        {
            string ret = string.Empty;
            if (callback == null)
            {
                callback = DefaultLoggerCallBack;
            }

            try
            {
                PluginBase.PluginInfo info = applicationBase.PluginManager.GetPlugin(pluginId);
                if (info != null)
                {
                    ret = applicationBase.PluginManager.PhonebookPluginManager.SetLoggerCallback(info.PluginId, context, callback);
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
        /// Writes every line to the debug log, whether or not a path is stored for the context.
        /// </summary>
        public static void DefaultLoggerCallBack(string context, string logText)
        {
            string filePath;
            s_customLogFilePaths.TryGetValue(context, out filePath);
            log.Debug(logText);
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
    }
}
