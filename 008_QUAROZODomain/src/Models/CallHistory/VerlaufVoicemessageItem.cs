/*
 * Turns a VoicemessageItem into a history-list entry with the Voicemail action. It copies the
 * fields and splits the raw CallerID into a display name and a number.
 */
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Models.CallHistory;

public class VerlaufVoicemessageItem : VerlaufItem
{
    public VerlaufVoicemessageItem(VoicemessageItem voicemessageItem)
    {
        Id = voicemessageItem.Id;
        Duration = voicemessageItem.Duration;
        MsgNum = voicemessageItem.MsgNum;
        QueueID = voicemessageItem.QueueID;
        Timestamp = voicemessageItem.SentTime;
        // CallerID is parsed twice: Item1 of the result fills Name here and Item2 fills Nummer
        // below. The source's CallerName and CallerNumber are not read.
        Name = Utils.ParseVoicemailCallerId(voicemessageItem.CallerID).Item1;
        QueueName = voicemessageItem.QueueName;
        EstimatedEmail = voicemessageItem.EstimatedEmail;
        EstimatedFullNumber = voicemessageItem.EstimatedFullNumber;
        CallerID = voicemessageItem.CallerID;
        Nummer = Utils.ParseVoicemailCallerId(voicemessageItem.CallerID).Item2;
        NewMessage = voicemessageItem.NewMessage;

        Action = ActionType.Voicemail;
    }

    public int Id { get; set; }
    public int Duration { get; set; }
    public int MsgNum { get; set; }
    public int QueueID { get; set; }
    public string QueueName { get; set; }
    public string Nummer { get; set; }
    public string CallerID { get; set; }
    public string EstimatedEmail { get; set; }
    public string EstimatedFullNumber { get; set; }
    public bool NewMessage { get; set; }
}
