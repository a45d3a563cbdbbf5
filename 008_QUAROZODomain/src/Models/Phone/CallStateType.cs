
/*
 * Call states from idle through ringing, hold, transfer and conference; default numbering, so
 * inserting a member shifts every later value.
 */
namespace QUAROZO.Domain.Models.Phone
{
    public enum CallStateType
    {
        Unknown,
        Idle,
        Dialtone,
        Active,
        Busy,
        Transfer,
        Ringing,
        Alerting,
        Hold,
        OutgoingStarted,
        TransferRequestTarget,
        Congestion,
        Updating,
        SimulatedCTI,
        PreAlerting,
        Queued,
        Transfered,
        Forwarded,
        Conference,
        LeavingConference
    }
}
