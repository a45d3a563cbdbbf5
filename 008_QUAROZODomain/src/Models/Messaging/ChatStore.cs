/*
 * Persisted form of a Chat. It stores the party's bare Jid and the displayed and secure flags.
 * Unless withoutMessages is set, it also stores a MessageStore for each message that has unsaved
 * changes and is not a subscription request.
 */
using System.Collections.Generic;



namespace QUAROZO.Domain.Models.Messaging
{
    public class ChatStore
    {
        /// <summary>
        /// Leaves Messages null; Chat's ChatStore constructor accepts a null list.
        /// </summary>
        public ChatStore()
        {

        }

        public ChatStore(Chat chat, bool withoutMessages)
        {
            Messages = new List<MessageStore>();

            OtherParty = chat.OtherParty.Bare;
            Displayed = chat.Displayed;
            Secure = chat.Secure;

            if (withoutMessages == false)
            {
                foreach (Message msg in chat.Messages)
                {
                    if ((msg.Dirty == true) && (msg.Type != MessageType.SubscriptionRequest))
                    {
                        Messages.Add(new MessageStore(msg));
                    }
                }
            }

        }

        public string OtherParty { get; set; }
        public bool Displayed { get; set; }
        public bool Secure { get; set; }
        public List<MessageStore> Messages { get; set; }
    }
}
