/*
 * Declares the states a contact's phone line and presence can take.
 */
namespace QUAROZO.Domain.Models.Contacts;

public class ContactStatus
{
    public enum Phone
    {
        Unknown, Idle, Busy, Ringing, Unavailable
    }

    public enum Presence
    {
        Unknown, Available, Away, Dnd
    }
}
