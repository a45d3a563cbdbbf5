/*
 * Carries a presence change for an event connector; State starts at -1 and both strings start
 * empty.
 */
namespace PluginBase
{
    public class EventConnectorPresenceInfo
    {
        public string Jid { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public int State { get; set; } = -1;

        public EventConnectorPresenceInfo() { }
    }
}
