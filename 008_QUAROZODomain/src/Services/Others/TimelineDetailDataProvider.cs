/*
 * Builds one contact's detail timeline. It collects the call history entries and voice messages
 * whose numbers belong to that contact, then appends the chat messages HistorieHandler holds for
 * the given party. The items keep that order and are not sorted here. The contact comes from the
 * constructor and is what GetCurrentContact returns.
 */
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Messaging.Interfaces;
using QUAROZO.Domain.Services.Settings;

namespace QUAROZO.Domain.Services.Others;

public class TimelineDetailDataProvider : ITimelineDataProvider
{
    private Kontakt _kontakt;
    private ApplicationBaseX _applicationBase;

    /// <summary>
    /// Leaves _kontakt unset, so GetCurrentContact returns null.
    /// </summary>
    public TimelineDetailDataProvider()
    {
        _applicationBase = ApplicationBaseX.Instance();
    }
    public TimelineDetailDataProvider(Kontakt kontakt)
    {
        _applicationBase = ApplicationBaseX.Instance();
        this._kontakt = kontakt;
    }

    public async Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems)
    {
        List<TimelineItem> list = new List<TimelineItem>();

        ICollection<Models.CallHistory.CallHistoryItem> callHistory = _applicationBase.CallHistory.CallHistoryList;
        if (callHistory != null)
        {
            // A missing setting falls back to 0. That value, together with true, goes to HasNumber
            // for every number comparison.
            var maxInternLength = _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0;
            foreach (var ch in callHistory)
            {
                if (_kontakt.ContactInfo.HasNumber(ch.Number, maxInternLength, true))
                {
                    list.Add(ch);
                }
            }
        }
        ICollection<Models.CallHistory.VoicemessageItem> obVmList = _applicationBase.VoicemessageHandler.VoicemessageList;
        if (obVmList != null)
        {
            var maxInternLength = _applicationBase.Settings.GetIntValue(typeof(SettingMaxInternLength)) ?? 0;
            foreach (var vm in obVmList)
            {
                if (_kontakt.ContactInfo.HasNumber(vm.CallerNumber, maxInternLength, true))
                {
                    list.Add(vm);
                }
            }
        }

        // Without a party, only calls and voice messages appear.
        if (otherParty != null)
        {
            // Messages are read without a reload. If no task comes back, the result is a null
            // list, which adds nothing.
            var historyX = await (_applicationBase.HistorieHandler.GetMessagesAsync(otherParty) ?? Task.FromResult<List<Models.Messaging.Message>?>(null));

            if (historyX is not null)
            {
                foreach (var message in historyX)
                {
                    list.Add(message);
                }
            }
        }

        return list;
    }

    public Kontakt? GetCurrentContact()
    {
        return _kontakt;
    }

}
