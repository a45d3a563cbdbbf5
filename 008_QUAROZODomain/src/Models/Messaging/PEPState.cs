namespace QUAROZO.Domain.Models.Messaging
{
    /// <summary>
    /// The presence states published over PEP (0 is no state).
    /// </summary>
    public enum PEPState
    {
        OFFLINE = 0,
        ONLINE = 1,
        AWAY = 2,
        DONOTDISTURB = 3
    }
}
