using System.Collections.ObjectModel;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;

namespace QUAROZO.Domain.Services.Messaging;

/// <summary>
/// The chat partners of the chat history, one Kontakt each, with the time of the last message and
/// the number of unread messages. The list is bound by the UI, so it changes on the UI thread.
/// </summary>
public class KontaktVerlaufHandler
{
    private readonly ApplicationBaseX _applicationBase;

    public ObservableCollection<Kontakt> Kontakte { get; } = new ObservableCollection<Kontakt>();

    public KontaktVerlaufHandler()
    {
        _applicationBase = ApplicationBaseX.Instance();
    }

    /// <summary>
    /// Builds the list from the loaded history; called after HistorieHandler.LoadHistorieAsync.
    /// </summary>
    public async Task InitAsync()
    {
        await ClearAsync();
        List<Message>? messages = await _applicationBase.HistorieHandler.GetMessagesAsync(null);
        if (messages == null)
        {
            return;
        }

        foreach (Message message in messages.Where(m => m.OtherParty != null).GroupBy(m => m.OtherParty.Bare).Select(g => g.First()))
        {
            await UpdateKontaktVerlaufAsync(message.OtherParty);
        }
    }

    public Task ClearAsync()
    {
        OnUiThread(() => Kontakte.Clear());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds the chat partner if new, and takes the last message time and the unread count from the
    /// history.
    /// </summary>
    public async Task UpdateKontaktVerlaufAsync(Jid otherParty)
    {
        if (otherParty == null)
        {
            return;
        }

        List<Message>? messages = await _applicationBase.HistorieHandler.GetMessagesAsync(otherParty);
        int unread = await _applicationBase.HistorieHandler.GetUnreadMessageCountAsync(otherParty);
        DateTime lastChatTime = messages?.Count > 0 ? messages.Max(m => m.SentTime) : DateTime.Now;

        OnUiThread(() =>
        {
            Kontakt? kontakt = Kontakte.FirstOrDefault(k => k.Jid?.Bare == otherParty.Bare);
            if (kontakt == null)
            {
                kontakt = new Kontakt { Name = otherParty.Bare, State = Kontakt.StateType.Inactive };
                kontakt.SetJid(otherParty);
                Kontakte.Add(kontakt);
                ContactRepository.Instance().FindForJidAsync(otherParty, kontakt, kontakt.ReverseLookupCallback, true);
            }
            kontakt.LastChatTime = lastChatTime;
            kontakt.UnreadMessageCount = unread;
        });
    }

    private static void OnUiThread(Action action)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }
}
