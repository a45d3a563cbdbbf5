/*
 * Lists why a call ended. The named reasons run from 1 to 15 in order, and EventConnectorCallInfo
 * starts with CallEndReasonUndefined, which is 999.
 */
namespace PluginBase
{
    public enum EventConnectorCallEndReason
    {
        /// <summary>
        /// Numbering starts at 1, so the enum's default value 0 matches no named member.
        /// </summary>
        CallEndReasonEndedByRefusal = 1,
        CallEndReasonEndedByLocalOrRemoteUser,
        CallEndReasonEndedByCallerAbort,
        CallEndReasonEndedByNoUser,
        CallEndReasonEndedByCapabilityExchange,
        CallEndReasonEndedByCallForwarded,
        CallEndReasonEndedBySecurityDenial,
        CallEndReasonEndedByRemoteBusy,
        CallEndReasonEndedByUnreachable,
        CallEndReasonEndedByTemporaryFailure,
        CallEndReasonEndedByQ931Cause,
        CallEndReasonEndedByOutOfService,
        CallEndReasonEndedByCallCompletedElsewhere,
        CallEndReasonEndedByLeavedConference,
        CallEndReasonEndedByLocalBusy,
        CallEndReasonUndefined = 999
    }
}
