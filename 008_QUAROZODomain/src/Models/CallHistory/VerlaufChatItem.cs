/*
 * A chat message entry with its text, a displayed flag and the Chat action.
 */
namespace QUAROZO.Domain.Models.CallHistory;

public class VerlaufChatItem : VerlaufItem
{
    public VerlaufChatItem()
    {
        Action = ActionType.Chat;
    }

    public string Text { get; set; }
    public bool Displayed { get; set; }
}
