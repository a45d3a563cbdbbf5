/*
 * Gives a call's direction; the undefined value 999 is EventConnectorCallInfo's default.
 */
namespace PluginBase
{
    public enum EventConnectorCallDirection
    {
        Incoming,
        Outgoing,
        CallDirectionUndefined = 999
    }
}
