/*
 * Describes a plugin: its type, id, name, interface version, capability bits and display data. The
 * copy constructor lets PluginManager keep a record of its own instead of the object a plugin
 * returns. Throughout, capability flags are held as a plain int.
 */
namespace PluginBase
{
    public class PluginInfo
    {
        public Plugin.PluginType Type { get; set; }
        public string PluginId { get; set; }
        public string Name { get; set; }
        public int InterfaceVersion { get; set; }
        public int Capabilities { get; set; }
        public string Author { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public byte[] Icon { get; set; }

        public PluginInfo()
        {
        }

        public PluginInfo(PluginInfo pluginInfo)
        {
            Type = pluginInfo.Type;
            PluginId = pluginInfo.PluginId;
            Name = pluginInfo.Name;
            InterfaceVersion = pluginInfo.InterfaceVersion;
            Capabilities = pluginInfo.Capabilities;
            Author = pluginInfo.Author;
            Date = pluginInfo.Date;
            Version = pluginInfo.Version;
            Description = pluginInfo.Description;
            // This overrides the Type copied above, so every copy starts as Unknown, and
            // PluginManager sets the real type right after copying. Icon is assigned by reference,
            // so both objects share one array.
            Type = Plugin.PluginType.Unknown;
            Icon = pluginInfo.Icon;
        }
    }


}
