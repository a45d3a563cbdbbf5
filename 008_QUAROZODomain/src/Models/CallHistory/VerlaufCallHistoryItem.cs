/*
 * Turns a CallHistoryItem into a history-list entry by copying its fields, building a Jid from the
 * Jabber id, and deriving Direction and Action from the numeric Type.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.CallHistory;

public class VerlaufCallHistoryItem : VerlaufItem
{
    public VerlaufCallHistoryItem(CallHistoryItem callHistoryItem)
    {
        Type = callHistoryItem.Type;
        Dauer = callHistoryItem.Dauer;
        Id = callHistoryItem.Id;
        Nummer = callHistoryItem.Number;
        Name = callHistoryItem.Name;
        // A blank or whitespace JabberID leaves Jid null instead of being parsed.
        Jid = !string.IsNullOrWhiteSpace(callHistoryItem.JabberID) ? new Jid(callHistoryItem.JabberID) : null;
        JabberName = callHistoryItem.JabberName;
        Enumcall = callHistoryItem.Enumcall;
        Privatecall = callHistoryItem.Privatecall;
        Timestamp = callHistoryItem.SentTime;
        Read = callHistoryItem.Read;
        // Type 2 gives In and MissedCall, and 4 gives In and IncomingCall. Any other value, such
        // as 1, gives Out and OutgoingCall.
        if (Type == 4 || Type == 2)
        {
            Direction = DirectionType.In;
        }
        else
        {
            Direction = DirectionType.Out;
        }

        Action = Type == 2 ? ActionType.MissedCall : Type == 4 ? ActionType.IncomingCall : ActionType.OutgoingCall;
    }

    public int Type { get; set; }
    public int Dauer { get; set; }
    public int Id { get; set; }
    public string Nummer { get; set; }
    public string JabberName { get; set; }
    public bool Enumcall { get; set; }
    public bool Privatecall { get; set; }
    public bool Read { get; set; }
}
