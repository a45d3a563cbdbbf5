/*
 * Message with Text and Subject, each raising change notifications, plus a RichTextBox slot. The
 * MessageStore constructor restores fields through setters, and every setter call marks the
 * message dirty through TimelineItem. Clearing _dirty last makes a freshly loaded message count as
 * having no unsaved changes, so ChatStore will not store it again.
 */
using QUAROZO.Domain.Models.Messaging;
using System;
using System.Windows.Controls;



namespace QUAROZO.Domain.Models.Messaging
{
    public class TextMessage : Message
    {
        private string _text;
        private string _subject;

        public RichTextBox FormattedTextControl
        {
            get;
            set;
        }

        public string Text
        {
            get { return this._text; }
            set
            {
                this._text = value;

                this.OnPropertyChanged("Text");
            }
        }
        public string Subject
        {
            get { return this._subject; }
            set
            {
                this._subject = value;

                this.OnPropertyChanged("Subject");
            }
        }

        public TextMessage()
            : base()
        {
            Type = MessageType.Text;
        }

        public TextMessage(MessageStore message, Jid otherParty)
            : base(message)
        {
            Type = MessageType.Text;
            Subject = message.Subject;
            Text = message.Text;
            OtherParty = otherParty;
            _dirty = false;
        }
    }
}
