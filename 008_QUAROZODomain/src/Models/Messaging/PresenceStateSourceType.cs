/*
 * Records what caused a presence change, from manual choice to idle, screen lock, phone or app
 * events.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public enum PresenceStateSourceType
    {
        Unknown,
        Manually,
        Idle,
        Screenlock,
        Outlook,
        OnPhone,
        AppStart,
        AppStop,
        InternalReset
    }
}
