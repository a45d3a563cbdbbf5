/*
 * Turns XMPP traffic into chat history entries and application events. Incoming and sent text
 * messages, subscription requests and read and delivery receipts pass through here into the shared
 * HistorieHandler, and new messages also update the contact history through KontaktVerlaufHandler.
 * A send goes out through XMPPInterface first, and its result is then recorded along the same path
 * as a received message, with direction Out. A subscription request is added to the history only
 * when none exists yet for that bare JID. AckSubscriptionRequestAsync answers it and drops the
 * stored pending entry.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Messaging;

public class ChatHandler
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public enum ImFeatureMode
    {
        None,
        OnlyStatus,
        Full

    }

    /// <summary>
    /// The default mode is Full.
    /// </summary>
    public const ImFeatureMode IM_FEATURE_MODE_DEFAULT = ImFeatureMode.Full;

    private ApplicationBaseX _applicationBase;

    public ChatHandler()
    {
        _applicationBase = ApplicationBaseX.Instance();
    }


    public async Task ProcessPendingSubscriptionRequests()
    {
        // This loop does not delete entries, and running it again adds no duplicate history
        // entries because HandleSubscriptionRequestAsync checks for an existing request first.
        var requests = _applicationBase.XMPPHandler.GetPendingSubscriptionRequests();
        foreach (var request in requests)
        {
            // Pending requests are stored as "jid,text"; only the first comma separates the parts,
            // so the text may itself contain commas.
            var param = request.Split(',', 2);
            // An entry without a comma is skipped.
            if (param.Length == 2)
            {
                await HandleSubscriptionRequestAsync(new Jid(param[0]), param[1]);
            }
        }
    }

    /// <summary>
    /// The pending entry is deleted only after the answer has been sent, so a send that throws
    /// leaves it pending.
    /// </summary>
    public async Task AckSubscriptionRequestAsync(Jid jid, bool ack)
    {
        await _applicationBase.XMPPInterface.AckSubscriptionRequestAsync(jid, ack);
        _applicationBase.XMPPHandler.DeletePendingSubscriptionRequests(jid);
    }

    public async Task HandleSubscriptionRequestAsync(Jid otherParty, string message)
    {
        log.Debug("HandleSubscriptionRequestAsync: " + otherParty?.Bare);

        SubscriptionRequestMessage? subReq = null;
        // The check looks for the bare JID, so requests from different resources of one account
        // count as one.
        bool alreadyExists = await _applicationBase.HistorieHandler.HasSubscriptionRequestAsync(otherParty.Bare);

        if (!alreadyExists)
        {
            // SentTime is DateTime.MaxValue, so the hoursBack cutoff in GetMessagesAsync never
            // filters this entry out.
            subReq = new()
            {
                Type = MessageType.SubscriptionRequest,
                Text = message,
                OtherParty = otherParty,
                Direction = DirectionType.In,
                SentTime = DateTime.MaxValue
            };
            await UpdateKontaktVerlaufAsync(otherParty);
            await _applicationBase.HistorieHandler.AddMessageAsync(subReq);
        }

        if (subReq != null)
        {
            // The event is raised only for a newly stored request, never for a repeat.
            _applicationBase.EVENTS.RaiseXmppSubscriptionRequest(new XmppSubscriptionRequestEventArgs(subReq));
        }

    }

    public async Task HandleReadReceiptAsync(string otherParty, string messageId, DateTime timestamp)
    {
        // Only the in-memory message is updated, found by id in the chat stored under otherParty.
        // No event is raised and nothing is stored here. An unknown id is ignored.
        var msg = await _applicationBase.HistorieHandler.GetMessageAsync(messageId, otherParty);
        if (msg != null)
        {
            msg.ReadTime = timestamp;
        }
    }

    public async Task HandleDeliveryReceiptAsync(string otherParty, string messageId, DateTime timestamp)
    {
        var msg = await _applicationBase.HistorieHandler.GetMessageAsync(messageId, otherParty);
        if (msg != null)
        {
            msg.DeliveryTime = timestamp;
        }
    }

    public async Task<TextMessage?> HandleTextMessageAsync(string messageId, Jid otherParty, string text, string subject, DateTime senttime, DirectionType direction, bool sibling, bool secure, bool error)
    {
        if (direction == DirectionType.In)
        {
            log.Debug($"text message from: {otherParty.Bare}");
        }
        else
        {
            log.Debug($"text message to: {otherParty.Bare}");
        }

        // The lookup uses the bare JID as the chat key, with an empty string when there is no
        // party.
        var existingMessage = await _applicationBase.HistorieHandler.GetMessageAsync(messageId, otherParty?.Bare ?? string.Empty);

        // A repeated incoming id is dropped and gives null. Outgoing messages are never checked
        // against existing ones.
        if ((direction == DirectionType.In) && (existingMessage != null))
        {
            log.Debug($"Ignore message: {messageId} from {otherParty.Bare}");
            return null;
        }

        // An outgoing message is created as displayed, so it is not counted as unread.
        TextMessage textMessage = new()
        {
            MessageId = messageId,
            OtherParty = otherParty,
            Text = text,
            Subject=subject,
            SentTime = senttime,
            Direction = direction,
            Displayed = (direction == DirectionType.Out),
            Secure = secure,
            Error = error,
            Sibling = sibling
        };

        // The message is stored before the contact history is updated and before any event is
        // raised.
        await _applicationBase.HistorieHandler.AddMessageAsync(textMessage);
        await UpdateKontaktVerlaufAsync(otherParty);

        // The event and the optional notify sound happen only for incoming messages.
        if (textMessage.Direction == DirectionType.In)
        {
            _applicationBase.EVENTS.RaiseXmppTextMessage(new XmppTextMessageEventArgs(textMessage));
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingPlayNotifySound)) == true)
            {
                AudioTools.PlayWavAsync(ApplicationBaseX.Instance().Settings.GetStringValue(typeof(SettingNotifySoundFile)));
            }
        }

        return textMessage;
    }

    private async Task UpdateKontaktVerlaufAsync(Jid otherParty)
    {
        await _applicationBase.KontaktVerlaufHandler.UpdateKontaktVerlaufAsync(otherParty);
    }

    public async Task<TextMessage?> SendMessageAsync(Jid recipient, string text, string subject, bool secure)
    {
        try
        {
            // Item1 is the send success, Item2 the message id and Item3 the sent time. A failed
            // send is still recorded, with Error set to true.
            Tuple<bool, string, DateTime>? result = await _applicationBase.XMPPInterface.SendTextMessageAsync(recipient, text, subject, secure);
            if (result != null)
            {
                return await HandleTextMessageAsync(result.Item2, recipient, text, subject, result.Item3, DirectionType.Out, false, secure, !result.Item1);
            }
        }
        catch (NotConnectedException)
        {
        }

        // A null result from XMPPInterface or a NotConnectedException both end here, and nothing
        // is recorded.
        return null;
    }


}
