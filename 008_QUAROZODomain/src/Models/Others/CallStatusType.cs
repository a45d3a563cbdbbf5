/*
 * Call direction and outcome; Unknown takes default value 4.
 */
namespace QUAROZO.Domain.Models.Others
{
    public enum CallStatusType
    {
        Outgoing,           // 0
        Missed,             // 1
        Incoming,           // 2
        OutgoingForbidden,  // 3
        Unknown,
    }
} 
