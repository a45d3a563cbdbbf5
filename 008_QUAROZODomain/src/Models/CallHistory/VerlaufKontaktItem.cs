/*
 * Groups a contact's history entries under one list entry. AddVerlaufItem collects them and tracks
 * the newest as LastItem. The LastItem properties summarize that item: its number or chat address,
 * time, action, localized text and direction. The contact's formatted name replaces the base Name.
 * Only UnreadItemCount notifies, and nothing here changes it; a new LastItem raises nothing.
 */
using QUAROZO.Domain.Models.Contacts;
using System;
using QUAROZO.Domain.Models.Others;
using System.Collections.Generic;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;

namespace QUAROZO.Domain.Models.CallHistory;

public class VerlaufKontaktItem : VerlaufItem
{
    #region MemberVariables

    private ContactNextGeneration _contactInfo;
    private int _unreadItemCount;
    #endregion

    #region Properties

    public ContactNextGeneration ContactInfo => _contactInfo;

    #endregion

    public VerlaufKontaktItem()
    {
        Action = ActionType.Contact;
    }

    /// <summary>
    /// contact must be non-null. Its Jid becomes this entry's Jid, which fires the base Jid
    /// notification.
    /// </summary>
    public VerlaufKontaktItem(ContactNextGeneration contact)
    {
        Action = ActionType.Contact;
        _contactInfo = contact;
        Jid = contact.JidJid;
    }

    /// <summary>
    /// Always appends. LastItem moves only to a strictly newer item, so of two items with the same
    /// timestamp, the one added first stays last. Example: adding 10:00 and then 09:00 keeps 10:00.
    /// </summary>
    public void AddVerlaufItem(VerlaufItem verlaufItem)
    {
        _verlaufList.Add(verlaufItem);
        if (LastItem == null || LastItem.Timestamp < verlaufItem.Timestamp)
        {
            LastItem = verlaufItem;
        }
    }
    
    #region

    private List<VerlaufItem> _verlaufList = new List<VerlaufItem>();
    public List<VerlaufItem> VerlaufList => _verlaufList;
    public int UnreadItemCount
    {
        get
        {
            return _unreadItemCount;
        }
        set
        {
            _unreadItemCount = value;
            OnPropertyChanged(nameof(UnreadItemCount));
        }
    }
    public VerlaufItem LastItem { get; set; }
    /// <summary>
    /// Redeclares Name, so code holding this object as a VerlaufItem reads the base Name, not this
    /// formatted one. Null contact parts are passed on as null.
    /// </summary>
    public string Name
    {
        get
        {
            return Formatter.FormatFirstLastNameWithSpace(_contactInfo?.Firstname, _contactInfo?.Lastname);
        }
    }
    /// <summary>
    /// Calls give their Nummer and chats give their bare Jid or empty. Voicemails, other items and
    /// no item give empty.
    /// </summary>
    public string LastItemContactInfo
    {
        get
        {
            if (LastItem != null)
            {
                if (LastItem is VerlaufCallHistoryItem)
                {
                    return (LastItem as VerlaufCallHistoryItem).Nummer;
                }
                else if (LastItem is VerlaufChatItem)
                {
                    return (LastItem as VerlaufChatItem).Jid?.Bare ?? string.Empty;
                }
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Returns DateTime.MinValue when there is no item, so an empty entry compares earlier than any
    /// real one.
    /// </summary>
    public DateTime LastItemTimestamp
    {
        get
        {
            if (LastItem == null)
            {
                return DateTime.MinValue;
            }
            return LastItem.Timestamp;
        }
    }
    public ActionType LastItemAction
    {
        get
        {
            if (LastItem != null)
            {
                return LastItem.Action;
            }
            return ActionType.Unknown;
        }
    }
    /// <summary>
    /// Chats give their text, and calls and voicemails give a localized label. A call with any
    /// other action, or no last item, gives empty.
    /// </summary>
    public string LastItemText
    {
        get
        {
            if (LastItem != null)
            {
                if (LastItem is VerlaufChatItem) //chat message
                {
                    return (LastItem as VerlaufChatItem).Text;
                }
                else if (LastItem is VerlaufCallHistoryItem) //call
                {
                    if (LastItem.Action == ActionType.MissedCall)
                    {
                        return Localization.GetString("Verlauf_Action_MissedCall");
                    }
                    else if (LastItem.Action == ActionType.IncomingCall)
                    {
                        return Localization.GetString("Verlauf_Action_Incoming_Call");
                    }
                    else if (LastItem.Action == ActionType.OutgoingCall)
                    {
                        return Localization.GetString("Verlauf_Action_Outgoing_Call");
                    }
                }
                else if (LastItem is VerlaufVoicemessageItem) //voicemessage
                {
                    return Localization.GetString("Verlauf_Action_Voicemail");
                }
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Redeclares Direction and reads it from LastItem with no null check, so it needs an item
    /// added or assigned first.
    /// </summary>
    public DirectionType Direction
    {
        get
        {
            return LastItem.Direction;
        }
    }
    #endregion
}
