// Stand-in for Microsoft.AppCenter (the App Center SDK core, an outside analytics and crash-reporting
// service): only the namespace and the call the client makes. The services it is asked to start are
// written to the trace; nothing is sent.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(params Type[] services)
        {
            System.Diagnostics.Trace.TraceInformation("AppCenter.Start {0}", string.Join(", ", services.Select(service => service.Name)));
        }
    }
}
