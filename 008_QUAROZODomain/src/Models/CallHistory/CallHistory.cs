/*
 * Enums for call history lookup errors and callback status; both use default numbering 0–3 as
 * noted beside each member, so reordering changes their values.
 */
using QUAROZO.Domain.Services.Messaging.Interfaces;

namespace QUAROZO.Domain.Models.CallHistory
{
    public enum CallHistoryInfoErrorType
    {
        NoError,               // NoError = 0,
        NoCallInfo,            // NoCallInfo = 1,
        VersionMismatch,       // VersionMismatch = 2,
    }

    public enum CallerHistoryInfoCallbackStatusType
    {
        NoCallbackRequested,    // 0x00000000
        CallbackRequested,      // 0x00000001
        CallbackInProgress,     // 0x00000002
        CallbackCompleted       // 0x00000003
    }
}
