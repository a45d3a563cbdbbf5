/*
 * Supplies a chat view's timeline from the message history that the application's HistorieHandler
 * holds for one party, and returns the application's current contact.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Messaging.Interfaces;

namespace QUAROZO.Domain.Services.Messaging;

public class ChatDataProvider : ITimelineDataProvider
{

    public async Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems)
    {
        List<TimelineItem> list = new List<TimelineItem>();
        // reloadItems is passed on, so true reloads that chat before it is read. If no task comes
        // back, the result is a null list.
        var historyX = await (ApplicationBaseX.Instance().HistorieHandler.GetMessagesAsync(otherParty, reloadItems) ?? Task.FromResult<List<Message>?>(null));

        if (historyX is not null)
        {
            foreach (var message in historyX)
            {
                // Null entries are dropped so that the timeline holds only messages.
                if (message is not null)
                {
                    list.Add(message);
                }
            }
        }

        return list;
    }

    public Kontakt? GetCurrentContact()
    {
        return ApplicationBaseX.Instance().AktuellerKontakt;
    }

}
