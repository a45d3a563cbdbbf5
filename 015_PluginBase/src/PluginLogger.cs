using System.Threading.Tasks;

namespace PluginBase
{
    /// <summary>
    /// Base class for extensions that want fire-and-forget logging to the host.
    /// </summary>
    public class PluginLogger
    {
        private Plugin.LoggerCallBack _logger = null;
        private string _context;

        public virtual string SetLoggerCallback(string context, Plugin.LoggerCallBack callback)
        {
            _context = context;
            _logger = callback;
            return string.Empty;
        }

        // Non-Blocked log
        // Enque the Task; Better don't use await in here to avoid dead locks!
        protected void Log(string logText)
        {
            // Runs on the thread pool, so log lines may reach the host out of order. A callback
            // set later also applies to texts already queued.
            Task.Run(() =>
            {
                if (_logger != null)
                {
                    _logger(_context, logText);
                }
            });
        }


    }
}
