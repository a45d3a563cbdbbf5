using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Usage events of the client (calls, messages, pages). The App Center analytics service they
    /// were sent to is an outside service and is not rebuilt: events go to the trace.
    /// </summary>
    public class AppCenterHelper
    {
        public Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            string details = properties == null ? string.Empty : " " + string.Join(", ", properties);
            Trace.TraceInformation("Event {0}{1}", name, details);
        }
    }
}
