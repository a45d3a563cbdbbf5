namespace QUAROZO.Domain.Models.Messaging
{
    /// <summary>
    /// A presence state as it arrives from a source (manual choice, idle, screen lock, Outlook),
    /// with the PEP state values; Chatting has no PEP value of its own.
    /// </summary>
    public enum TransientPresenceState
    {
        Available = 1,
        Away = 2,
        Busy = 3,
        Chatting = 6
    }
}
