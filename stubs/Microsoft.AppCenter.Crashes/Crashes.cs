// Stand-in for Microsoft.AppCenter.Crashes (the App Center crash-reporting client, an outside analytics
// service): only the namespace and the call the client makes. Reports are written to the trace instead of
// being sent.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            System.Diagnostics.Trace.TraceError("Crashes.TrackError {0} {1}", exception, properties == null ? string.Empty : string.Join(", ", properties));
        }
    }
}
