using System.Linq;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// Explicit 0 and 1 keep stored or transmitted direction values stable.
    /// </summary>
    public enum DirectionType
    {
        In = 0,
        Out = 1
    }

    /// <summary>
    /// <see href="https://learn.microsoft.com/en-us/windows/win32/termserv/wm-wtssession-change"/>
    /// Extracted from tagWTS_SESSION_NOTIFICATION_REASONS
    /// </summary>
    public enum SessionChangedReason
    {
        /// <summary>
        /// Values match the Windows session change notification codes, so a raw reason code can be
        /// cast directly to this type.
        /// </summary>
        None = 0,	            // --> No specific session state change reason was provided.
        SystemShutdown = -1,    // --> SYSTEM_SHUTDOWN_* The session has ended due to a system shutdown (no Windows code).
        SessionLock = 7,        // --> WTS_SESSION_LOCK Session locked
        SessionUnlock = 8,      // --> WTS_SESSION_UNLOCK Session unlocked
        SessionLogon = 5,       // --> WTS_SESSION_LOGON Someone logged in
        SessionLogoff = 6,      // --> WTS_SESSION_LOGOFF Someone logged out
        RemoteConnect = 3,      // --> WTS_REMOTE_CONNECT A remote connection has been started.
        RemoteDisconnect = 4,   // --> WTS_REMOTE_DISCONNECT A remote connection has been ended.
        ConsoleConnect = 1,	    // --> WTS_CONSOLE_CONNECT The console session has been connected
        ConsoleDisconnect = 2,  // --> WTS_CONSOLE_DISCONNECT The console session has been disconnected
    }
}
