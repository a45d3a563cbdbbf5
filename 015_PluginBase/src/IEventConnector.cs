/*
 * Declares what an event connector plugin implements on top of IPlugin: call and presence
 * notifications, startup and shutdown hooks, and settings actions. Only the settings methods
 * receive a context.
 */
namespace PluginBase
{
    public interface IEventConnector : IPlugin
    {
        void OnIncomingCall(EventConnectorCallInfo info);
        void OnOutgoingCall(EventConnectorCallInfo info);
        void OnEstablishedCall(EventConnectorCallInfo info);
        void OnClearedCall(EventConnectorCallInfo info);
        void OnCancelledRinging(EventConnectorCallInfo info);
        void OnPresenceStateChanged(EventConnectorPresenceInfo info);
        void OnMyPresenceStateChanged(EventConnectorPresenceInfo info);

        void OnStartUp();
        void OnShutDown();
        void OpenSettings(string context);
        void InitialzeSettings(string context);
    }
}
