using System;
using QUAROZO.Domain.Models.Others;


namespace QUAROZO.Domain.Models.Messaging
{
    /// <summary>
    /// A chat message whose send state is derived from its timestamps and error flag.
    /// </summary>
    public class Message : TimelineItem
    {
        public enum SentStateType
        {
            Unknown,
            Sent,
            Delivered,
            Read,
            Error
        }

        public SentStateType SendState
        {
            get
            {
                // Checked in order of precedence: an error beats read, read beats delivered, and
                // delivered beats sent.
                if (this.Error) return SentStateType.Error;
                if (this.Read) return SentStateType.Read;
                if (this.Delivered) return SentStateType.Delivered;
                if (this.Sent) return SentStateType.Sent;
                return SentStateType.Unknown;
            }
        }

        private string _messageId;
        private bool _sibling;
        private bool _secure;
        private MessageType _type;
        private Jid _otherParty;
        private bool _error;
        private DateTime _deliveryTime;
        private DateTime _readTime;
        private bool _displayed;

        /// <summary>
        /// Gets or sets MessageId.
        /// </summary>
        public string MessageId
        {
            get { return this._messageId; }
            set
            {
                this._messageId = value;

                this.OnPropertyChanged("MessageId");
            }
        }

        /// <summary>
        /// Gets or sets Sibling.
        /// </summary>
        public bool Sibling
        {
            get { return this._sibling; }
            set
            {
                this._sibling = value;

                this.OnPropertyChanged("Sibling");
            }
        }

        /// <summary>
        /// Gets or sets Secure.
        /// </summary>
        public bool Secure
        {
            get { return this._secure; }
            set
            {
                this._secure = value;

                this.OnPropertyChanged("Secure");
            }
        }

        /// <summary>
        /// Gets or sets the Message-Type.
        /// </summary>
        public MessageType Type
        {
            get { return this._type; }
            set
            {
                this._type = value;

                this.OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets or sets the Jid of the other (remote) Party of this Message.
        /// </summary>
        public Jid OtherParty
        {
            get { return this._otherParty; }
            set
            {
                this._otherParty = value;

                this.OnPropertyChanged("OtherParty");
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates a Problem with sending this Message to the other Party.
        /// </summary>
        public bool Error
        {
            get { return this._error; }
            set
            {
                this._error = value;

                this.OnPropertyChanged("Error");
                // SendState depends on Error, so the change is announced for it as well.
                this.OnPropertyChanged("SendState");
            }
        }

        /// <summary>
        /// Gets a value that States whether the Message was successfully delivered to the other party.
        /// </summary>
        public bool Delivered
        {
            // DateTime.MinValue means not delivered.
            get { return (this.DeliveryTime != DateTime.MinValue); }
        }

        /// <summary>
        /// Gets or sets the DateTime on which this Message was successfully delivered to the other party.
        /// </summary>
        public DateTime DeliveryTime
        {
            get { return this._deliveryTime; }
            set
            {
                this._deliveryTime = value;

                this.OnPropertyChanged("DeliveryTime");
                this.OnPropertyChanged("Delivered");
                this.OnPropertyChanged("SendState");
            }
        }

        /// <summary>
        /// Gets a value that States whether the Message has been read by the other party.
        /// </summary>
        public bool Read
        {
            // DateTime.MinValue means not read.
            get { return (this.ReadTime != DateTime.MinValue); }
        }

        /// <summary>
        /// Gets or sets the DateTime on which this Message was read by the other party.
        /// </summary>
        public DateTime ReadTime
        {
            get { return this._readTime; }
            set
            {
                this._readTime = value;

                this.OnPropertyChanged("ReadTime");
                this.OnPropertyChanged("Read");
                this.OnPropertyChanged("SendState");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this Message has already been viewed by the local User.
        /// </summary>
        public bool Displayed
        {
            get { return this._displayed; }
            set
            {
                this._displayed = value;

                this.OnPropertyChanged("Displayed");
            }
        }

        public Message()
            : base()
        {
            this._error = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Message(Message message)
            : base(message)
        {
            _displayed = message._displayed;
            _readTime = message._readTime;
            _deliveryTime = message._deliveryTime;
            _otherParty = message._otherParty;
            _secure = message._secure;
            _sibling = message._sibling;
            _messageId = message._messageId;
            _type = message._type;
            _error = message.Error;
        }

        /// <summary>
        /// Missing times are mapped to MinValue, and every setter marks the message dirty;
        /// subclasses clear the flag afterwards.
        /// </summary>
        public Message(MessageStore message)
            : base()
        {
            this.Direction = (DirectionType)message.Direction;
            this.Displayed = message.Displayed;
            this.Type = (MessageType)message.Type;
            // A null stored time maps to MinValue, meaning not sent.
            this.SentTime = message.SentTime ?? DateTime.MinValue;
            this.MessageId = message.MessageId;
            this.ReadTime = message.ReadTime ?? DateTime.MinValue;
            this.DeliveryTime = message.DeliveryTime ?? DateTime.MinValue;
            this.Secure = message.Secure;
            this.Error = message.Error;
        }
    }
}
