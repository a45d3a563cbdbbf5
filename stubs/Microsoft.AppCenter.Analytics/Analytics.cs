// Stand-in for Microsoft.AppCenter.Analytics (App Center's usage analytics, an outside service): only the
// namespace and the call the client makes. Events are written to the trace instead of being sent.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            System.Diagnostics.Trace.TraceInformation("Analytics.TrackEvent {0} {1}", name, properties == null ? string.Empty : string.Join(", ", properties));
        }
    }
}
