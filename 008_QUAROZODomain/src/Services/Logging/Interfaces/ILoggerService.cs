using System;

namespace QUAROZO.Domain.Services.Logging.Interfaces
{
    /// <summary>
    /// Logging as the client uses it: levelled entries, the extra debug levels, and rebuilding the
    /// log configuration for a whitelabel, file size and level.
    /// </summary>
    public interface ILoggerService
    {
        void Configure(string whitelabelCompanyNameShort, string whitelabelProductname, int logfilesize, Enum? loglevel);

        void DebugEx(int loglevel, object message);
        void DebugEx(int loglevel, object message, Exception exception);
        void Debug(object message);
        void Debug(object message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void Error(object message);
        void Error(object message, Exception exception);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
    }
}
