using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// Levels for NLogConfigurator, in NLog's order.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }

    /// <summary>
    /// Sets up NLog (used by this library and by components that log through NLog) to write to
    /// one file: &lt;user temp folder&gt;\&lt;folder&gt;\&lt;name&gt;\NLog.log, e.g. folder "..\Company"
    /// gives %LOCALAPPDATA%\Company\&lt;name&gt;\NLog.log.
    /// </summary>
    public static class NLogConfigurator
    {
        private static LoggingRule _rule;

        public static void Configure(string folder, string name, bool asyncWrites, LogLevel level)
        {
            string fileName = Path.GetFullPath(Path.Combine(Path.GetTempPath(), folder, name, "NLog.log"));
            var fileTarget = new FileTarget("file")
            {
                FileName = fileName,
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
                ArchiveAboveSize = 10 * 1024 * 1024,
                MaxArchiveFiles = 1
            };
            Target target = asyncWrites ? new AsyncTargetWrapper("asyncFile", fileTarget) : fileTarget;

            var config = new LoggingConfiguration();
            _rule = new LoggingRule("*", ToNLog(level), NLog.LogLevel.Fatal, target);
            config.LoggingRules.Add(_rule);
            LogManager.Configuration = config;
        }

        public static void SetLogLevel(LogLevel level)
        {
            if (_rule == null)
            {
                return;
            }
            if (level == LogLevel.Off)
            {
                _rule.DisableLoggingForLevels(NLog.LogLevel.Trace, NLog.LogLevel.Fatal);
            }
            else
            {
                _rule.SetLoggingLevels(ToNLog(level), NLog.LogLevel.Fatal);
            }
            LogManager.ReconfigExistingLoggers();
        }

        private static NLog.LogLevel ToNLog(LogLevel level) => NLog.LogLevel.FromOrdinal((int)level);
    }
}
