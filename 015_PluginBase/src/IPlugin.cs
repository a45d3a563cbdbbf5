/*
 * Declares the members every plugin type shares. Both plugin managers call GetPluginInfo to match
 * a PluginId and call SetWhitelabelInfo on each instance they create.
 */
using System.Collections.Generic;

namespace PluginBase
{
    public interface IPlugin
    {
        PluginInfo GetPluginInfo();
        string SetLoggerCallback(string context, Plugin.LoggerCallBack callback);
        void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName);
        void SetLanguage(string languagecode);
        void Init(string context, Dictionary<string, object> config);
        void Exit(string context);
        void Cleanup(string context);
    }
}
