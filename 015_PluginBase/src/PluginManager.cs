/*
 * Discovers plugins with MEF from the subdirectories of a plugin folder, records a PluginInfo per
 * plugin id, and hands the export factories to the phonebook and event managers. LoadPlugins must
 * run before either manager can find a plugin. It fills the two import fields through
 * ComposeParts, then walks them. The query methods read only the recorded PluginInfo copies, not
 * live instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;

namespace PluginBase
{
    public class PluginManager
    {
        /// <summary>
        /// Filled by ComposeParts in LoadPlugins; each CreateExport call on a factory makes a new
        /// instance.
        /// </summary>
        [ImportMany(typeof(IPhonebookConnector))]
        private IEnumerable<ExportFactory<IPhonebookConnector>> _phonebookPlugins = null;

        [ImportMany(typeof(IEventConnector))]
        private IEnumerable<ExportFactory<IEventConnector>> _eventPlugins = null;

        /// <summary>
        /// Returns the internal dictionary itself, so a caller's changes alter what the other
        /// methods see.
        /// </summary>
        public Dictionary<string, PluginInfo> Plugins
        {
            get
            {
                return _plugins;
            }
        }
        private readonly Dictionary<string, PluginInfo> _plugins = new Dictionary<string, PluginInfo>();

        private CompositionContainer _container;

        private Dictionary<string, Object> _pluginInstances = new Dictionary<string, Object>();

        public PluginManager(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            PhonebookPluginManager =  new PhonebookPluginManager(whitelabelCompanyNameShort, whitelabelProductName);
            EventPluginManager = new EventPluginManager(whitelabelCompanyNameShort, whitelabelProductName);

        }

        public PhonebookPluginManager PhonebookPluginManager { get; }

        public EventPluginManager EventPluginManager { get; }

        // Return copy of plugins
        public Dictionary<string, PluginInfo> GetPluginsForType(Plugin.PluginType type)
        {
            // The dictionary is new, but its PluginInfo values are the same objects held in
            // _plugins.
            Dictionary<string, PluginInfo> retval = new Dictionary<string, PluginInfo>();

            foreach (KeyValuePair<string, PluginInfo> plugin in _plugins)
            {
                if (plugin.Value.Type == type)
                {
                    retval.Add(plugin.Key, plugin.Value);
                }
            }

            return retval;
        }

        public PluginInfo GetPlugin(string uniqueId)
        {
            foreach (KeyValuePair<string, PluginInfo> plugin in _plugins)
            {
                if (plugin.Value.PluginId == uniqueId)
                {
                    return plugin.Value;
                }
            }

            return null;
        }

        // Return count of plugins
        public int LoadPlugins(string pluginPath)
        {
            // Load the libraries dynamically
            try
            {
                // Get list of directories in pluginPath
                var directories = Directory.GetDirectories(pluginPath);

                // Only subdirectories become catalogs, one DirectoryCatalog each; assemblies lying
                // directly in pluginPath are not scanned.
                AggregateCatalog catalog = new AggregateCatalog();
                directories.ToList().ForEach(x =>
                {
                    catalog.Catalogs.Add(new DirectoryCatalog(x));
                });

                _container = new CompositionContainer(catalog);

                _container.ComposeParts(this);
            }
            catch (Exception)
            {
                // Any failure in discovery or composition returns 0 and leaves _plugins and both
                // managers as they were.
                return 0;
            }

            int retval = 0;

            foreach (ExportFactory<IPhonebookConnector> phonebookexport in _phonebookPlugins)
            {
                // An instance is created only to read its info. The copy then lets this method set
                // Type without touching the plugin's own object.
                PluginInfo pluginInfo = new PluginInfo(phonebookexport.CreateExport().Value.GetPluginInfo());
                pluginInfo.Type = Plugin.PluginType.PhoneBookConnector;
                // A duplicate PluginId replaces the earlier entry. Calling LoadPlugins twice
                // also replaces the entries already added.
                _plugins[pluginInfo.PluginId] = pluginInfo;
                // Counts every export, so with duplicate ids the result can exceed the number of
                // entries in Plugins.
                retval++;
            }
            PhonebookPluginManager.SetPlugins(_phonebookPlugins);

            foreach (ExportFactory<IEventConnector> eventexport in _eventPlugins)
            {
                PluginInfo pluginInfo = new PluginInfo(eventexport.CreateExport().Value.GetPluginInfo());
                pluginInfo.Type = Plugin.PluginType.EventConnector;
                _plugins[pluginInfo.PluginId] = pluginInfo;
                retval++;
            }
            EventPluginManager.SetPlugins(_eventPlugins);

            return retval;
        }
    }
}
