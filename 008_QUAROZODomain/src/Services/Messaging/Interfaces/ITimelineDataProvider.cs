/*
 * Loads the timeline items for a conversation partner asynchronously, optionally reloading them,
 * and returns the current contact.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Services.Messaging.Interfaces;
public interface ITimelineDataProvider
{
    Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems);
    Kontakt GetCurrentContact();
}
