/*
 * Groups shared plugin definitions: single-bit capability values 1 to 16, the plugin type enum,
 * and the logger delegate that the managers hand to plugins.
 */
namespace PluginBase
{
    public class Plugin
    {
        public const int Cap1 = 1;
        public const int Cap2 = 2;
        public const int Cap3 = 4;
        public const int Cap4 = 8;
        public const int Cap5 = 16;

        public enum PluginType
        {
            PhoneBookConnector,
            EventConnector,
            Unknown,
            CLICKTODIAL
        }

        public delegate void LoggerCallBack(string context, string logText);
    }
}
