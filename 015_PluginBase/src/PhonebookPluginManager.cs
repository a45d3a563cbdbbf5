/*
 * Routes phonebook reads and edits to connector plugins chosen by plugin id and context.
 * PluginManager.LoadPlugins supplies the export factories through SetPlugins. Every call on a pair
 * first goes through GetInstance, which creates, names and caches the plugin the first time.
 * Results come back unchanged, or as null or false when no plugin has that id.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PluginBase
{
    /// <summary>
    /// Phonebook counterpart of EventPluginManager, with the same one-instance-per-plugin-and-context caching.
    /// </summary>
    public class PhonebookPluginManager
    {
        private Dictionary<string, IPhonebookConnector> _pluginInstances = new Dictionary<string, IPhonebookConnector>();
        private IEnumerable<ExportFactory<IPhonebookConnector>> _plugins;
        private string _whitelabelCompanyNameShort;
        private string _whitelabelProductName;

        public PhonebookPluginManager(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            _whitelabelCompanyNameShort = whitelabelCompanyNameShort;
            _whitelabelProductName = whitelabelProductName;
        }

        internal void SetPlugins(IEnumerable<ExportFactory<IPhonebookConnector>> plugins)
        {
            _plugins = plugins;
        }

        private static string CacheKey(string pluginId, string context)
        {
            // Example: id "ab" with context "x:1" gives "2:ab:x:1", and id "ab:x" with context "1"
            // gives "4:ab:x:1", so the length prefix keeps the two pairs apart.
            return pluginId?.Length + ":" + pluginId + ":" + context;
        }

        // Might be null
        private IPhonebookConnector GetInstance(string pluginId, string context)
        {
            // The cache is keyed by plugin id and context, so each plugin keeps its own instance
            // per context.
            if (_pluginInstances.TryGetValue(CacheKey(pluginId, context), out IPhonebookConnector PluginInstance))
            {
                return PluginInstance;
            }

            // With no factories set yet, or no export whose PluginId equals pluginId, the method
            // ends with null and caches nothing.
            if (_plugins != null)
            {
                foreach (ExportFactory<IPhonebookConnector> plugin in _plugins)
                {
                    // Each factory yields a new instance; one that doesn't match is read for its
                    // id and then not kept.
                    IPhonebookConnector currentExport = plugin.CreateExport().Value;

                    if (currentExport != null)
                    {
                        if (currentExport.GetPluginInfo().PluginId == pluginId)
                        {
                            _pluginInstances[CacheKey(pluginId, context)] = currentExport;
                            // The names come from the constructor fields. The per-pair
                            // SetWhitelabelInfo below changes only this instance, so an instance
                            // created after Cleanup gets the constructor values again.
                            currentExport.SetWhitelabelInfo(_whitelabelCompanyNameShort, _whitelabelProductName);
                            return currentExport;
                        }
                    }
                }
            }

            return null;
        }

        public PluginInfo GetPluginInfo(string pluginId, string context)
        {
            return GetInstance(pluginId, context)?.GetPluginInfo();
        }

        public List<PhonebookEntry> GetList(string pluginId, string context, bool firstChunk)
        {
            // Null when no plugin has this id; firstChunk is passed through unchanged.
            return GetInstance(pluginId, context)?.GetList(context, firstChunk);
        }

        public List<PhonebookEntry> Search(string pluginId, string context, string searchParams)
        {
            return GetInstance(pluginId, context)?.Search(context, searchParams);
        }

        public void OpenSettings(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.OpenSettings(context);
        }

        public bool DeleteEntry(string pluginId, string context, int id)
        {
            // ?? false maps the missing-plugin case of the bool? to false, so callers always get a
            // plain bool.
            return GetInstance(pluginId, context)?.DeleteEntry(context, id) ?? false;
        }

        public bool UpdateEntry(string pluginId, string context, PhonebookEntry entry)
        {
            return GetInstance(pluginId, context)?.UpdateEntry(context, entry) ?? false;
        }

        public PhonebookEntry CreateEntry(string pluginId, string context, PhonebookEntry entry)
        {
            return GetInstance(pluginId, context)?.CreateEntry(context, entry);
        }

        public void SetWhitelabelInfo(string pluginId, string context, string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            GetInstance(pluginId, context)?.SetWhitelabelInfo(whitelabelCompanyNameShort, whitelabelProductName);
        }

        public void SetLanguage(string pluginId, string context, string languagecode)
        {
            GetInstance(pluginId, context)?.SetLanguage(languagecode);
        }

        public void Init(string pluginId, string context, Dictionary<string, object> config)
        {
            GetInstance(pluginId, context)?.Init(context, config);
        }

        public void Exit(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.Exit(context);
        }

        public void Cleanup(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.Cleanup(context);
            // Dropping the key after the plugin's Cleanup makes the next call for this pair build
            // a fresh instance; an uncached pair gets an instance created just for this call.
            _pluginInstances.Remove(CacheKey(pluginId, context));
        }

        public string SetLoggerCallback(string pluginId, string context, Plugin.LoggerCallBack callback = null)
        {
            // Null when no plugin matches; callback defaults to null.
            return GetInstance(pluginId, context)?.SetLoggerCallback(context, callback);
        }
    }
}
