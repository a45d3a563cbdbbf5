/*
 * Separates plain text messages from subscription requests.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public enum MessageType
    {
        Text,
        SubscriptionRequest
    }
}
