using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Usage events of the client (calls, messages, pages), sent to App Center's analytics; crashes
    /// are reported through App Center as well.
    /// </summary>
    public class AppCenterHelper
    {
        public Task InitAsync()
        {
            // The product names no app secret, so none is passed.
            AppCenter.Start(typeof(Analytics), typeof(Crashes));
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(name, properties);
        }
    }
}
