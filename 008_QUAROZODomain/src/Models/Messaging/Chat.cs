/*
 * Represents a conversation with one party and is rebuilt from ChatStore, its persisted form. The
 * ChatStore constructor restores the party Jid, the flags and the messages. SetDisplayed records
 * the displayed flag and, when it is true, sends a read receipt through the shared
 * ApplicationBaseX instance for each message not yet displayed. Each message is marked displayed
 * only after its send call returns without throwing.
 */
using System;
using System.Collections.Generic;
using log4net;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;


namespace QUAROZO.Domain.Models.Messaging
{
    public class Chat
    {
        public Jid OtherParty;
        public bool Secure;
        public List<Message> Messages = new List<Message>();
        private bool _displayed;

        public Chat()
        {

        }

        public Chat(ChatStore chat)
        {
            this.Messages = new List<Message>();

            OtherParty = new Jid(chat.OtherParty);
            _displayed = chat.Displayed;
            Secure = chat.Secure;

            if (chat.Messages != null)
            {
                foreach (var msg in chat.Messages)
                {
                    Message newMessage = null;

                    // Only entries whose stored int equals MessageType.Text are restored; any
                    // other type leaves newMessage null and the entry is dropped on load.
                    if ((MessageType)msg.Type == MessageType.Text)
                    {
                        newMessage = new TextMessage(msg, OtherParty);
                    }

                    if (newMessage != null)
                    {
                        this.Messages.Add(newMessage);
                    }
                }
            }
        }

        public bool Displayed
        {
            get
            {
                return this._displayed;
            }
            private set
            {
            }
        }

        public bool SetDisplayed(bool value)
        {
            this._displayed = value;
            bool SucceededToSendReadReceipts = true;

            if (this._displayed)
            {
                foreach (Message msg in Messages)
                {
                    // Messages without an OtherParty, or checked while XMPP is disconnected, are
                    // skipped without affecting the returned result, and stay undisplayed for a
                    // later call.
                    if (msg.OtherParty != null && msg.Displayed == false && (ApplicationBaseX.Instance().XmppConnected == true))
                    {
                        {
                            try
                            {
                                ApplicationBaseX.Instance().XMPPInterface.SendReadReceiptAsync(msg.OtherParty, msg.MessageId);
                                msg.Displayed = true;
                            }
                            catch (NotConnectedException)
                            {
                                SucceededToSendReadReceipts = false;
                            }
                            catch (Exception)
                            {
                                SucceededToSendReadReceipts = false;
                            }
                        }
                    }
                }
            }
            // False when at least one send threw; the chat's own displayed flag stays set either
            // way.
            return SucceededToSendReadReceipts;
        }
    }
}
