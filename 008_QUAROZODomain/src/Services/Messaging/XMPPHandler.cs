using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

using Newtonsoft.Json;

using QUAROZO.Domain.Models.Configuration;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Messaging
{
    /// <summary>
    /// Handles XMPP protocol events and coordinates with specialized handlers for presence and chat.
    /// </summary>
    public class XMPPHandler
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBaseX _applicationBase;
        private PresenceHandler _presenceHandler;
        private ChatHandler _chatHandler;
        /// <summary>
        /// Keyed by bare JID, so repeat requests from the same contact keep only the first message;
        /// not synchronised across threads.
        /// </summary>
        private Dictionary<string, string> _pendingSubscriptionRequests = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="XMPPHandler"/> class.
        /// </summary>
        /// <param name="presenceHandler">The presence handler instance to use.</param>
        /// <param name="chatHandler">The chat handler instance to use.</param>
        public XMPPHandler(PresenceHandler presenceHandler, ChatHandler chatHandler)
        {
            _applicationBase = ApplicationBaseX.Instance();
            _presenceHandler = presenceHandler;
            _chatHandler = chatHandler;
        }

        /// <summary>
        /// Retrieves the list of pending XMPP subscription requests.
        /// </summary>
        /// <returns>List of pending subscription requests with sender and message information.</returns>
        public List<string> GetPendingSubscriptionRequests()
        {
            List<string> requests = new();
            foreach (KeyValuePair<string, string> entry in _pendingSubscriptionRequests)
            {
                // Key and message are joined with a comma, so a message containing commas cannot
                // be split back unambiguously.
                requests.Add(entry.Key + "," + entry.Value);
            }
            return requests;
        }

        /// <summary>
        /// Removes a pending subscription request from the queue.
        /// </summary>
        /// <param name="otherParty">The JID to remove from pending requests.</param>
        public void DeletePendingSubscriptionRequests(Jid otherParty)
        {
            // Removing an absent key is a no-op.
            _pendingSubscriptionRequests.Remove(otherParty.Bare);
        }

        /// <summary>
        /// Handles incoming text messages from XMPP.
        /// </summary>
        public async void OnTextMessage(string messageId, string otherParty, string text, string subject, long senttime, bool sibling, bool secure, bool error)
        {
            // Messages echoed from another session of the same account are stored as outgoing and
            // not counted as received.
            if (!sibling)
                AppCenterHelper.TrackEvent("ReceivedTextmessage", null);

            // senttime is Unix seconds; e.g. 86400 becomes 1970-01-02 00:00 UTC before conversion
            // to local time.
            DateTime time = new(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
            time = time.AddSeconds(senttime);
            time = time.ToLocalTime();
            DirectionType direction = sibling ? DirectionType.Out : DirectionType.In;
            // The message is stored before the chat handler sees it, so the handler can rely on it
            // already being persisted.
            await StoreTextMessageAsync(messageId, otherParty, text, subject, time, direction, secure, error);
            await _chatHandler.HandleTextMessageAsync(messageId, new Jid(otherParty), text, subject, time, direction, sibling, secure, error);
        }

        /// <summary>
        /// Stores a text message in the persistent message store.
        /// </summary>
        public async Task StoreTextMessageAsync(string messageId, string otherParty, string text, string subject, DateTime senttime, DirectionType direction, bool secure, bool error = false)
        {
            // Outgoing messages are marked displayed at once; only incoming ones start unread.
            string jsonMessage = JsonConvert.SerializeObject(new MessageStore()
            {
                Direction = (int)direction,
                Displayed = direction == DirectionType.Out ? true : false,
                SentTime = senttime,
                MessageId = messageId,
                Secure = secure,
                Error = error,
                Subject = subject,
                Text = text,
                Type = 0
            });
            await _applicationBase.XMPPInterface.StoreMessageSecureAsync(otherParty, jsonMessage, messageId);
        }

        /// <summary>
        /// Handles presence notifications from XMPP.
        /// </summary>
        public async void OnPresenceNotification(string from, string message, int state)
        {
            await _presenceHandler.HandlePresenceStateAsync(new Jid(from), message, state);
        }

        /// <summary>
        /// Handles chat state notifications (typing indicators) from XMPP.
        /// </summary>
        public void OnChatStateNotification(string from, int state)
        {
            _applicationBase.EVENTS.RaiseXmppChatStateNotification(new XmppChatStateNotificationEventArgs(new Jid(from), state));
        }

        /// <summary>
        /// Handles subscription requests from other parties.
        /// </summary>
        public async void OnSubscriptionRequest(string from, string message)
        {
            Jid otherParty = new Jid(from);
            // Auto-accept for everyone wins over every other rule; accepted requests are neither
            // queued nor passed to the chat handler.
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingAutoSubscriptionAll)) == true)
            {
                try
                {
                    await _applicationBase.XMPPInterface.AckSubscriptionRequestAsync(otherParty, true);
                }
                catch (NotConnectedException) { }
                return;
            }
            // Second rule auto-accepts only contacts sharing both context and XMPP server with
            // this account.
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingAutoSubscriptionCustomer)) == true
                && otherParty.Context == ApplicationBaseX.Instance().MyContext
                && otherParty.Server == ApplicationBaseX.Instance().MyXmppServer)
            {
                try
                {
                    await _applicationBase.XMPPInterface.AckSubscriptionRequestAsync(otherParty, true);
                }
                catch (NotConnectedException) { }
                return;
            }
            // The sound plays only for the first request from a bare JID, but the chat handler is
            // called for every request.
            if (!_pendingSubscriptionRequests.ContainsKey(otherParty.Bare))
            {
                _pendingSubscriptionRequests.Add(otherParty.Bare, message);
                if (_applicationBase.Settings.GetBoolValue(typeof(SettingPlayNotifySound)) == true)
                {
                    AudioTools.PlayWavAsync(_applicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile))!);
                }
            }
            await _chatHandler.HandleSubscriptionRequestAsync(new Jid(from), message);
        }

        /// <summary>
        /// Handles read receipt acknowledgments for messages.
        /// </summary>
        public async void OnReadReceipt(string otherParty, string messageId)
        {

            // An empty or missing stored message ends handling, so neither the chat handler nor
            // the receipt event is notified.
            string messageRaw = await _applicationBase.XMPPInterface.LoadMessageAsync(otherParty, messageId);
            if (string.IsNullOrWhiteSpace(messageRaw))
            {
                log.Error("Unable loading message for setting read receipt timestamp");
                return;
            }
            // The local receive time is used as the read time; the same value goes to storage and
            // the chat handler.
            DateTime timestamp = DateTime.Now;
            try
            {
                MessageStore msg = JsonConvert.DeserializeObject<MessageStore>(messageRaw)!;
                msg.ReadTime = timestamp;
                messageRaw = JsonConvert.SerializeObject(msg);
                await _applicationBase.XMPPInterface.StoreMessageSecureAsync(otherParty, messageRaw, messageId);
            }
            catch (Exception ex)
            {
                log.Error("Error handling read receipt", ex);
            }
            // Runs even when updating the stored message failed, so the UI can show a receipt that
            // was not persisted.
            await _chatHandler.HandleReadReceiptAsync(otherParty, messageId, timestamp);
            _applicationBase.EVENTS.RaiseXmppReadReceipt(new XmppReadReceiptEventArgs(messageId));
        }

        /// <summary>
        /// Handles delivery receipt acknowledgments for messages.
        /// </summary>
        public async void OnDeliveryReceipt(string otherParty, string messageId)
        {

            string messageRaw = await _applicationBase.XMPPInterface.LoadMessageAsync(otherParty, messageId);
            if (string.IsNullOrWhiteSpace(messageRaw))
            {
                log.Error("Unable loading message for setting delivery receipt timestamp");
                return;
            }
            // Same flow as read receipts, recording the local time of delivery instead.
            DateTime timestamp = DateTime.Now;
            try
            {
                MessageStore msg = JsonConvert.DeserializeObject<MessageStore>(messageRaw)!;
                msg.DeliveryTime = timestamp;
                messageRaw = JsonConvert.SerializeObject(msg);
                await _applicationBase.XMPPInterface.StoreMessageSecureAsync(otherParty, messageRaw, messageId);

            }
            catch (Exception ex)
            {
                log.Error("Error handling delivery receipt", ex);
            }
            await _chatHandler.HandleDeliveryReceiptAsync(otherParty, messageId, timestamp);
            _applicationBase.EVENTS.RaiseXmppDeliveryReceipt(new XmppDeliveryReceiptEventArgs(messageId));
        }

        /// <summary>
        /// Handles health status notifications from the XMPP library.
        /// </summary>
        public void OnHealthStatus(string reason, string error, string type, int code)
        {
            log.Info("Health status: " + reason + " (" + Convert.ToString(code) + ")");
            // Only code 17 triggers a reconnect; other codes are just logged.
            if (code == 17)
            {
                _applicationBase.ConnectionManager.XmppReconnect();
            }
        }

        /// <summary>
        /// Handles logging messages from the XMPP library.
        /// </summary>
        public void OnLogging(int level, string value)
        {
            // Library logging is dropped unless the setting is explicitly true.
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingLogChatLib)) != true)
                return;

            string nameCheck = "#XMPPLIB#";
            string dir = string.Empty;
            string flag;
            // The prefix is stripped so only the message text is logged, tagged by source.
            if (value.Length >= nameCheck.Length && value[0..nameCheck.Length] == nameCheck)
            {
                flag = "(XMPPLIB)";
                value = value[nameCheck.Length..];
            }
            else
            {
                flag = "(LIBCHAT)";
            }
            // Levels outside 1 to 6 are logged with an empty level tag and no source flag.
            switch (level)
            {
                case 1:
                    dir = "ERROR " + flag;
                    break;
                case 2:
                    dir = "WARNING " + flag;
                    break;
                case 3:
                    dir = "INFO " + flag;
                    break;
                case 4:
                    dir = "DEBUG " + flag;
                    break;
                case 5:
                    dir = "VERBOSE " + flag;
                    break;
                case 6:
                    dir = "EPIC " + flag;
                    break;
            }
            // All library output is written at Info regardless of its own level.
            log.Info("\t" + dir + "\t" + value);
        }
    }
}
