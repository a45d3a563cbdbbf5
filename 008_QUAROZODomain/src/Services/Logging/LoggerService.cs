/*
 * Wraps a log4net logger per type and configures log4net from a template file. Configure merges
 * new settings into the current ones. Only when something differs does it load the template, fill
 * in company short name, product name, file size in MB and level name, and pass the result to
 * XmlConfigurator. Every write first stores the managed thread id in the log4net thread property
 * "threadid", then logs at a fixed level. DebugEx adds finer levels above plain debug, gated by
 * the application's LogLevelBeyondDebug.
 */
using QUAROZO.Domain.Models.Others;
using System;
using System.IO;

namespace QUAROZO.Domain.Services.Logging
{
    public class LoggerService : Interfaces.ILoggerService
    {
        private log4net.Core.ILogger _logger;
        private ApplicationBaseX _applicationBase;

        public static readonly int DefaultLogfileSize = 15;
        /// <summary>
        /// Passed as the caller-boundary type to ILogger.Log, so log4net reports location
        /// information from the frame that called this wrapper rather than from inside it.
        /// </summary>
        private static readonly Type ThisDeclaringType = typeof(LoggerService);

        /// <summary>
        /// Lower-case names used by Level2String and String2Level. The config template instead
        /// receives CurrentLogLevel.ToString(), which gives the upper-case enum name.
        /// </summary>
        private static readonly string DEBUG = "debug";
        private static readonly string INFO = "info";
        private static readonly string WARN = "warn";
        private static readonly string ERROR = "error";
        private static readonly string FATAL = "fatal";

        /// <summary>
        /// Starts at 0, so the first Configure call with a positive size always reloads the
        /// configuration.
        /// </summary>
        public int CurrentFileSize { get; set; }

        public string CurrentWhitelabelCompanyNameShort { get; set; } = string.Empty;
        public string CurrentWhitelabelProductname { get; set; } = string.Empty;
        public LogLevel CurrentLogLevel { get; set; } = LogLevel.ALL;

        /// <summary>
        /// Configure treats DISCARD (0) as "keep the current level": it is neither counted as a
        /// change nor stored.
        /// </summary>
        public enum LogLevel
        {
            DISCARD = 0,
            DEBUG,
            INFO,
            WARN,
            ERROR,
            FATAL,
            ALL
        };

        public void Configure(string whitelabelCompanyNameShort, string whitelabelProductname, int logfilesize, Enum? loglevel)
        {
            LogLevel currentloglevel = loglevel is null ? CurrentLogLevel : (LogLevel)loglevel;
            // Any difference triggers a reload, but empty or non-positive values are not stored
            // below. For example, passing "" as the company name together with a new size reloads
            // with the old name.
            bool configure = false;
            if (whitelabelCompanyNameShort != CurrentWhitelabelCompanyNameShort)
            { configure = true; }
            if (whitelabelProductname != CurrentWhitelabelProductname)
            { configure = true; }
            if (logfilesize != CurrentFileSize)
            { configure = true; }
            if ((currentloglevel != CurrentLogLevel) && (currentloglevel != LogLevel.DISCARD))
            { configure = true; }
            if (configure)
            {
                if (!string.IsNullOrEmpty(whitelabelCompanyNameShort))
                { CurrentWhitelabelCompanyNameShort = whitelabelCompanyNameShort; }
                if (!string.IsNullOrEmpty(whitelabelProductname))
                { CurrentWhitelabelProductname = whitelabelProductname; }
                if (logfilesize > 0)
                { CurrentFileSize = logfilesize; }
                if (currentloglevel != LogLevel.DISCARD)
                { CurrentLogLevel = currentloglevel; }
                // The relative path resolves against the process's current directory.
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(@"Client.log4net.config");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace(@"$COMPANY_NAME_SHORT$", CurrentWhitelabelCompanyNameShort);
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace(@"$PRODUCT_NAME$", CurrentWhitelabelProductname);
                // A CurrentFileSize of 15 and CurrentLogLevel INFO put "15MB" and "INFO" into the
                // template.
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace(@"$MAX_FILESIZE$", Convert.ToString(CurrentFileSize) + "MB");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace(@"$LOGLEVEL$", CurrentLogLevel.ToString());

                using (var xmlStream = new MemoryStream())
                {
                    xmlDoc.Save(xmlStream);
                    // Rewinds after saving so that XmlConfigurator reads the document from the
                    // start.
                    xmlStream.Position = 0;
                    log4net.Config.XmlConfigurator.Configure(xmlStream);
                }
            }
        }

        /// <summary>
        /// Builds a new wrapper on each call, with the log4net logger fetched from LogManager by
        /// type. The ApplicationBaseX instance is captured here once and later read by DebugEx.
        /// </summary>
        public static LoggerService GetLogger(Type type)
        {
            return new LoggerService()
            {
                _logger = log4net.LogManager.GetLogger(type).Logger,
                _applicationBase = ApplicationBaseX.Instance(),
            };
        }
        private void SetThreadIdAsProperty(int id)
        {
            // ThreadContext properties are per thread, so the id set here belongs to the entry
            // logged right after it on the same thread.
            log4net.ThreadContext.Properties["threadid"] = id;
        }
        /// <summary>
        /// Without a level the entry counts as the first level beyond debug.
        /// </summary>
        public void DebugEx(object message)
        {
            DebugEx(1, message);
        }
        /// <summary>
        /// Level 0 goes to Debug unconditionally. Any other level is written at log4net Debug only
        /// when it is at most LogLevelBeyondDebug. With a limit of 2, levels 1 and 2 are logged and
        /// 3 is dropped. Without an application instance the limit is 0, so only level 0 and
        /// negative levels are logged.
        /// </summary>
        public void DebugEx(int loglevel, object message)
        {
            if (loglevel == 0) //debug
            { Debug(message); return; }
            else if (loglevel <= (_applicationBase?.LogLevelBeyondDebug ?? 0))
            {
                SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
                _logger.Log(ThisDeclaringType, log4net.Core.Level.Debug, message, null);
            }
        }
        /// <summary>
        /// Same gate as the overload above, with the exception passed through.
        /// </summary>
        public void DebugEx(int loglevel, object message, Exception exception)
        {
            if (loglevel == 0) //debug
            { Debug(message, exception); return; }
            else if (loglevel <= (_applicationBase?.LogLevelBeyondDebug ?? 0))
            {
                SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
                _logger.Log(ThisDeclaringType, log4net.Core.Level.Debug, message, exception);
            }
        }
        /// <summary>
        /// The plain level methods skip the LogLevelBeyondDebug gate, so filtering is left to the
        /// level set in the log4net configuration.
        /// </summary>
        public void Debug(object message)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Debug, message, null);
        }
        public void Debug(object message, Exception exception)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Debug, message, exception);
        }
        public void Info(object message)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Info, message, null);
        }
        public void Info(object message, Exception exception)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Info, message, exception);
        }
        public void Warn(object message)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Warn, message, null);
        }
        public void Warn(object message, Exception exception)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Warn, message, exception);
        }
        public void Error(object message)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Error, message, null);
        }
        public void Error(object message, Exception exception)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Error, message, exception);
        }
        public void Fatal(object message)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Fatal, message, null);
        }
        public void Fatal(object message, Exception exception)
        {
            SetThreadIdAsProperty(System.Threading.Thread.CurrentThread.ManagedThreadId);
            _logger.Log(ThisDeclaringType, log4net.Core.Level.Fatal, message, exception);
        }

        /// <summary>
        /// Levels without a name of their own, DISCARD and ALL, map to "debug".
        /// </summary>
        public static string Level2String(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.DEBUG:
                    return DEBUG;
                case LogLevel.INFO:
                    return INFO;
                case LogLevel.WARN:
                    return WARN;
                case LogLevel.ERROR:
                    return ERROR;
                case LogLevel.FATAL:
                    return FATAL;
                default:
                    return DEBUG;
            }
        }

        /// <summary>
        /// Case-insensitive match against the lower-case names. Any unmatched text yields DEBUG,
        /// and a null value throws at ToLower.
        /// </summary>
        public static LogLevel String2Level(string value)
        {
            if (value.ToLower().Equals(DEBUG.ToLower()))
            { return LogLevel.DEBUG; }
            if (value.ToLower().Equals(INFO.ToLower()))
            { return LogLevel.INFO; }
            if (value.ToLower().Equals(WARN.ToLower()))
            { return LogLevel.WARN; }
            if (value.ToLower().Equals(ERROR.ToLower()))
            { return LogLevel.ERROR; }
            if (value.ToLower().Equals(FATAL.ToLower()))
            { return LogLevel.FATAL; }

            return LogLevel.DEBUG;
        }
    }
}
