/*
 * Flat, persistable copy of a Message. The constructor stores the party's bare Jid, casts
 * Direction and Type to int, and copies the times and flags. Subject and Text are filled only for
 * a TextMessage. That constructor leaves Filename, FilenameOnDisk and Filesize unset.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public class MessageStore
    {
        public MessageStore()
        {

        }

        public MessageStore(Message message)
        {
            // A message whose OtherParty is null throws here.
            OtherParty = message.OtherParty.Bare;
            Direction = (int)message.Direction;
            Displayed = message.Displayed;
            Type = (int)message.Type;
            SentTime = message.SentTime;
            MessageId = message.MessageId;
            ReadTime = message.ReadTime;
            DeliveryTime = message.DeliveryTime;
            Secure = message.Secure;
            Error = message.Error;

            TextMessage msg = message as TextMessage;
            if (msg != null)
            {
                Subject = msg.Subject;
                Text = msg.Text;
            }
        }

        public string OtherParty { get; set; }
        public int Direction { get; set; }
        public bool Displayed { get; set; }
        public string Filename { get; set; }
        public string FilenameOnDisk { get; set; }
        public long Filesize { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Nullable. Message's MessageStore constructor maps null back to DateTime.MinValue, the
        /// value that means unset there. The same applies to ReadTime and DeliveryTime.
        /// </summary>
        public System.DateTime? SentTime { get; set; }
        public string MessageId { get; set; }
        public System.DateTime? ReadTime { get; set; }
        public System.DateTime? DeliveryTime { get; set; }
        public bool Secure { get; set; }
        public bool Error { get; set; }
    }
}
