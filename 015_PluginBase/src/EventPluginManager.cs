/*
 * Routes call, presence, lifecycle and settings events to event connector plugins chosen by plugin
 * id and context. PluginManager.LoadPlugins supplies the export factories through SetPlugins, and
 * until then no lookup finds anything. The first call for a pair makes GetInstance create, name
 * and cache the plugin; later calls reach that same object until Cleanup drops it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PluginBase
{
    /// <summary>
    /// Keeps one live extension instance per plugin id and context and forwards each call to it. Every
    /// method is a no-op, or returns null, when no instance can be found.
    /// </summary>
    public class EventPluginManager
    {
        /// <summary>
        /// Maps CacheKey strings to live instances; only GetInstance adds entries and only Cleanup
        /// removes them.
        /// </summary>
        private Dictionary<string, IEventConnector> _pluginInstances = new Dictionary<string, IEventConnector>();
        private IEnumerable<ExportFactory<IEventConnector>> _plugins;
        /// <summary>
        /// Names given to each instance as GetInstance creates it; the per-pair SetWhitelabelInfo
        /// method leaves these fields alone.
        /// </summary>
        private string _whitelabelCompanyNameShort;
        private string _whitelabelProductName;

        public EventPluginManager(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            _whitelabelCompanyNameShort = whitelabelCompanyNameShort;
            _whitelabelProductName = whitelabelProductName;
        }

        internal void SetPlugins(IEnumerable<ExportFactory<IEventConnector>> plugins)
        {
            _plugins = plugins;
        }

        private static string CacheKey(string pluginId, string context)
        {
            // The length prefix keeps pairs apart when ids or contexts contain colons: id "a:b"
            // with context "c" gives "3:a:b:c", while id "a" with context "b:c" gives "1:a:b:c". A
            // null id adds no length, giving "::c".
            return pluginId?.Length + ":" + pluginId + ":" + context;
        }

        /// <summary>
        /// The cache is keyed by plugin id and context, so each plugin keeps its own instance
        /// per context.
        /// </summary>
        private IEventConnector GetInstance(string pluginId, string context)
        {
            if (_pluginInstances.TryGetValue(CacheKey(pluginId, context), out IEventConnector PluginInstance))
            {
                return PluginInstance;
            }

            // On a miss, each factory is asked in turn for a new instance just to read its
            // PluginId; non-matching instances are not kept, and the first match wins.
            if (_plugins != null)
            {
                foreach (ExportFactory<IEventConnector> plugin in _plugins)
                {
                    IEventConnector currentExport = plugin.CreateExport().Value;

                    if (currentExport != null)
                    {
                        if (currentExport.GetPluginInfo().PluginId == pluginId)
                        {
                            // A cache hit returns above, so the whitelabel names below are applied
                            // once, when the instance is created.
                            _pluginInstances[CacheKey(pluginId, context)] = currentExport;
                            currentExport.SetWhitelabelInfo(_whitelabelCompanyNameShort, _whitelabelProductName);
                            return currentExport;
                        }
                    }
                }
            }

            // Reached before SetPlugins or when no export has this id; nothing is cached, so the
            // next call searches again.
            return null;
        }
        public PluginInfo GetPluginInfo(string pluginId, string context)
        {
            return GetInstance(pluginId, context)?.GetPluginInfo();
        }

        public void OnIncomingCall(string pluginId, string context, EventConnectorCallInfo info)
        {
            // Every forwarding method, even OnShutDown or Exit, creates and caches an instance for
            // an uncached pair. Call handlers receive no context, so for the plugin the
            // per-context instance is what keeps contexts apart.
            GetInstance(pluginId, context)?.OnIncomingCall(info);
        }

        public void OnOutgoingCall(string pluginId, string context, EventConnectorCallInfo info)
        {
            GetInstance(pluginId, context)?.OnOutgoingCall(info);
        }

        public void OnEstablishedCall(string pluginId, string context, EventConnectorCallInfo info)
        {
            GetInstance(pluginId, context)?.OnEstablishedCall(info);
        }

        public void OnClearedCall(string pluginId, string context, EventConnectorCallInfo info)
        {
            GetInstance(pluginId, context)?.OnClearedCall(info);
        }

        public void OnCancelledRinging(string pluginId, string context, EventConnectorCallInfo info)
        {
            GetInstance(pluginId, context)?.OnCancelledRinging(info);
        }

        public void OnPresenceStateChanged(string pluginId, string context, EventConnectorPresenceInfo info)
        {
            GetInstance(pluginId, context)?.OnPresenceStateChanged(info);
        }

        public void OnMyPresenceStateChanged(string pluginId, string context, EventConnectorPresenceInfo info)
        {
            GetInstance(pluginId, context)?.OnMyPresenceStateChanged(info);
        }

        public void OnStartUp(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.OnStartUp();
        }

        public void OnShutDown(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.OnShutDown();
        }

        public void OpenSettings(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.OpenSettings(context);
        }

        public void InitialzeSettings(string pluginId, string context)
        {
            GetInstance(pluginId, context)?.InitialzeSettings(context);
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
            // Removing the key after the plugin's Cleanup makes the next call for this pair create
            // a fresh instance. An uncached pair gets an instance created only to be cleaned up.
            _pluginInstances.Remove(CacheKey(pluginId, context));
        }

        public string SetLoggerCallback(string pluginId, string context, Plugin.LoggerCallBack callback = null)
        {
            // Null when no plugin matches, otherwise the plugin's own string.
            return GetInstance(pluginId, context)?.SetLoggerCallback(context, callback);
        }
    }
}
