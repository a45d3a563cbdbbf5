/*
 * Members use default numbering, so unknown equals 4 even though its noted counterpart is -1.
 */
namespace QUAROZO.Domain.Models.Datev
{
    public enum ComToggleState
    {
        Connected,         // --> CtiBuddyCallState.CtiBuddyCallConnected 
        Disconnected,      // --> CtiBuddyCallState.CtiBuddyCallDisconnectedNormal CtiBuddyCallState.CtiBuddyCallDisconnectedUnknown
        TEL003,
        TEL009,
        unknown            // --> CtiBuddyCallState.CtiBuddyCallStateUnknown = -1,
    }
}
