/*
 * TextMessage whose Type is SubscriptionRequest. The stored-data constructor sets the type and
 * text through setters, which mark the message dirty, then clears _dirty last. ChatStore never
 * stores this type.
 */
using System;
using QUAROZO.Domain.Models.Messaging;


namespace QUAROZO.Domain.Models.Messaging
{
    public class SubscriptionRequestMessage : TextMessage
    {
        public SubscriptionRequestMessage()
        {
            Type = MessageType.SubscriptionRequest;
        }

        public SubscriptionRequestMessage(MessageStore message, Jid otherParty)
            : base(message, otherParty)
        {
            Type = MessageType.SubscriptionRequest;
            Text = message.Text;
            this._dirty = false;
        }
    }
}
