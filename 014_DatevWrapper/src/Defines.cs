/*
 * Holds the registry value name that switches file logging on.
 */
namespace DatevWrapper
{
    class Defines
    {
        public static readonly string REGISTRY_VALUE_ENABLE_LOG = "enableDatevWrapperLog";
    }
}
