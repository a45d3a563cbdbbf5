/*
 * Holds the in-memory chat history, a Historie whose Chats dictionary is keyed by bare JID, and
 * guards every read and change with one static SemaphoreSlim. Each public async method waits on it
 * with the application shutdown token, returns early once shutdown is requested, and releases it
 * in all cases. LoadHistorieAsync fills the history from XMPPInterface, either whole or one chat
 * at a time. AddMessageAsync extends it. Deletions and the secure and displayed flags are passed
 * on to XMPPInterface for storage. The load, add, clear and delete paths raise ChatHistoryUpdate,
 * and errors are logged and turned into empty or default results.
 */
using System.Reflection;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Services.Messaging;

public class HistorieHandler
{
    private ApplicationBaseX _applicationBase;

    /// <summary>
    /// Null until a full load or the first added message creates it.
    /// </summary>
    private Historie? _historie;
    public Historie? Historie => _historie;

    /// <summary>
    /// Static, so all instances share one lock over the history. It admits one holder and is not
    /// reentrant, so code holding it must not call another locking method here. If the shutdown
    /// token is already cancelled, WaitAsync throws OperationCanceledException before the lock is
    /// taken, and that exception reaches the caller.
    /// </summary>
    private static SemaphoreSlim s_mutex = new(1, 1);

    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public HistorieHandler()
    {
        _applicationBase = ApplicationBaseX.Instance();
    }


    /// <summary>
    /// The caller must hold s_mutex. The message leaves the in-memory chat before XMPPInterface
    /// deletes it from storage. ChatHistoryUpdate is raised even when that deletion fails and is
    /// only logged.
    /// </summary>
    private async Task InternalDeleteMessageAsync(Chat chat, Message message)
    {
        if (_historie == null) return;
        try
        {
            if (message != null && chat != null)
            {

                chat.Messages.Remove(message);
                await _applicationBase.XMPPInterface.DeleteMessageAsync(message);
            }
        }
        catch (Exception ex)
        {
            log.Error("Error deleting message", ex);
        }

        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());

    }


    public void ClearHistorie()
    {
        // This waits synchronously, without the shutdown token. It empties the chats but keeps the
        // Historie object.
        s_mutex.Wait();
        _historie?.Chats.Clear();
        s_mutex.Release();

        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());
    }

    public async Task LoadHistorieAsync(Jid? otherParty = null)
    {

        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                // Returning here skips the ChatHistoryUpdate event below, while the finally still
                // releases the lock.
                return;
            }
            // With no party, the whole history is replaced by freshly loaded chats, which discards
            // anything added in memory since the last load.
            if (otherParty == null)
            {
                _historie = new Historie
                {
                    Chats = await _applicationBase.XMPPInterface.LoadChatsAsync()
                };
            }
            else
            {
                Chat? chat = await _applicationBase.XMPPInterface.LoadChatAsync(otherParty);
                // A single-chat reload is ignored until a full load has created the history; a
                // null chat from the loader (a failed load) leaves the chat held so far in place.
                if (_historie?.Chats != null && chat != null)
                {
                    _historie.Chats[otherParty.Bare] = chat;
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("Error loading history", ex);
        }
        finally
        {
            s_mutex.Release();
        }

        // Raised after the lock is released, so a handler that reads the history through this
        // class does not wait on it. It is also raised when loading failed and was only logged.
        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());
    }

    public async Task AddMessageAsync(Message message)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Only text messages and subscription requests are stored. Any other type is ignored,
            // but the update event is still raised.
            if ((message is TextMessage) || (message is SubscriptionRequestMessage))
            {
                // A message without a party returns here, without the update event.
                if (message.OtherParty == null) return;

                // If no full load has run yet, the message starts an empty history; a later full
                // load replaces it.
                _historie ??= new Historie();
                if (!_historie.Chats.TryGetValue(message.OtherParty.Bare, out Chat? chat))
                {
                    chat = new Chat
                    {
                        OtherParty = message.OtherParty
                    };
                    _historie.Chats.Add(message.OtherParty.Bare, chat);
                }

                // The argument is true for an outgoing message and false for an incoming one.
                chat.SetDisplayed(message.Direction == DirectionType.Out);
                chat.Messages.Add(message);
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }

        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());

    }

    public async Task<bool> HasSubscriptionRequestAsync(string otherParty)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                // Shutdown returns false, which looks the same as having no request.
                return false;
            }
            if (_historie.Chats.TryGetValue(otherParty, out Chat? chat))
            {
                foreach (var message in chat.Messages)
                {
                    if ((message is SubscriptionRequestMessage) && message.OtherParty.Bare == otherParty)
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }

        return false;
    }


    public async Task DeleteSubscriptionRequestAsync(Jid otherParty)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (_historie == null)
            {
                log.Warn("Historie == null");
                return;
            }

            if (otherParty == null) return;

            if (_historie.Chats.TryGetValue(otherParty.Bare, out Chat? chat))
            {
                // Matches are collected first and removed afterwards, because removing items while
                // the foreach walks the same list would break the enumeration.
                List<Message> lstSubReqs = new();
                foreach (var message in chat.Messages)
                {
                    if (message is SubscriptionRequestMessage)
                    {
                        lstSubReqs.Add(message);
                    }
                }
                foreach (var msg in lstSubReqs)
                {
                    chat.Messages.Remove(msg);
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }

        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());

    }

    public async Task DeleteMessageAsync(string messageId)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (_historie == null)
            {
                log.Warn("Historie == null");
                return;
            }

            foreach (KeyValuePair<string, Chat> kvp in _historie.Chats)
            {
                foreach (var message in kvp.Value.Messages)
                {
                    if (message.MessageId == messageId)
                    {
                        // This runs with the lock held and raises the update event itself. The
                        // immediate return stops the walk over the list that was just changed and
                        // skips the second event below. When no id matches, the event below is
                        // still raised.
                        await InternalDeleteMessageAsync(kvp.Value, message);
                        return;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }

        _applicationBase.EVENTS.RaiseChatHistoryUpdate(this, new EventArgs());

    }


    /// <summary>
    /// Returns the first message with this id from any chat. Callers must hold s_mutex and must
    /// already have checked that the history exists.
    /// </summary>
    private Message? GetMessage(string messageId)
    {
        try
        {
            foreach (KeyValuePair<string, Chat> kvp in _historie.Chats)
            {
                foreach (var message in kvp.Value.Messages)
                {
                    if (message.MessageId == messageId)
                    {
                        return message;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        return null;
    }

    public async Task<Message?> GetMessageAsync(string messageId, string otherParty = "")
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return null;
            }
            if (_historie == null)
            {
                log.Warn("Historie == null");

                return null;
            }

            // With a party, only the chat stored under that exact string is searched, so it must
            // be the bare JID. With a blank party, every chat is searched.
            if (!string.IsNullOrWhiteSpace(otherParty))
            {

                if (_historie.Chats.TryGetValue(otherParty, out Chat? chat))
                {
                    foreach (var message in chat.Messages)
                    {
                        if (message.MessageId == messageId)
                        {
                            return message;
                        }
                    }
                }
            }
            else
            {
                return GetMessage(messageId);
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }
        return null;
    }

    public async Task<int> GetUnreadMessageCountAsync(Jid otherParty)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return 0;
            }
            if (_historie == null)
            {
                log.Warn("Historie == null");
                return 0;
            }

            if (otherParty == null)
            {
                log.Warn("Participant == null");
                return 0;
            }

            if (_historie.Chats.TryGetValue(otherParty.Bare, out Chat? chat))
            {
                int cnt = 0;

                // Counts messages whose Displayed flag is false. Outgoing text messages from
                // ChatHandler start as displayed, so they are not counted.
                foreach (var message in chat.Messages)
                {
                    if (!message.Displayed)
                    {
                        cnt++;
                    }
                }
                return cnt;
            }

        }
        catch (Exception ex)
        {
            log.Error("", ex);

        }
        finally
        {
            s_mutex.Release();
        }
        return 0;
    }

    /// <param name="otherParty">Jabber-ID der Person, deren Nachrichten gelesen werden sollen.</param>
    /// <returns>History oder null</returns>
    public async Task<List<Message>?> GetMessagesAsync(Jid? otherParty, bool reloadMessages = false, int hoursBack = 0)
    {
        // The reload runs before s_mutex is taken because LoadHistorieAsync takes it itself, so
        // other callers may change the history between the two steps.
        if (reloadMessages)
        {
            await LoadHistorieAsync(otherParty);
        }
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);


        List<Message> history = new();

        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return null;
            }
            // Example: hoursBack 3 at 15:00 gives a cutoff of 12:00, and earlier messages are
            // skipped. An hoursBack of 0 or less keeps every message.
            DateTime hoursBackDt = DateTime.Now;
            hoursBackDt = hoursBackDt.Subtract(new TimeSpan(hoursBack, 0, 0));

            foreach (KeyValuePair<string, Chat> kvp in _historie.Chats)
            {
                Chat chat = kvp.Value;
                // A null party collects every chat's messages into one list, chat by chat, with no
                // sorting.
                if (otherParty == null || (chat.OtherParty.Bare == otherParty.Bare))
                {
                    foreach (var msg in chat.Messages)
                    {
                        if (hoursBack > 0 && msg.SentTime < hoursBackDt) continue;
                        history.Add(msg);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }


        // An empty list comes back when nothing matches or an error was logged. Null comes back
        // only on shutdown.
        return history;
    }

    /// <param name="otherParty">Jabber-ID der anderen Partei.</param>
    public async Task<Chat?> GetChatAsync(Jid otherParty)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return null;
            }
            if (otherParty == null)
            {
                return null;
            }

            // A missing chat gives null, the same as shutdown or a null party.
            _historie.Chats.TryGetValue(otherParty.Bare, out Chat? chat);
            return chat;
        }
        catch (Exception ex)
        {
            log.Error("", ex);
            return null;
        }
        finally
        {
            s_mutex.Release();
        }
    }

    public async Task SetChatDisplayedAsync(Jid otherParty)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        try
        {
            if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (otherParty == null)
            {
                return;
            }

            if (_historie.Chats.TryGetValue(otherParty.Bare, out Chat? chat))
            {
                // Storage is written only when SetDisplayed returns true.
                if (chat.SetDisplayed(true))
                {
                    await _applicationBase.XMPPInterface.StoreChatSecureAsync(chat, false);
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }
    }

    public async Task SetChatSecureAsync(Jid otherParty, bool secure)
    {
        await s_mutex.WaitAsync(_applicationBase.ApplicationShutdowncancellationToken);
        // This check sits outside the try, so the lock must be released here by hand.
        if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
        {
            s_mutex.Release();
            return;
        }

        try
        {
            if (otherParty == null)
            {
                return;
            }

            // A missing chat is created, marked displayed and added, so the flag has a chat to
            // live on. It is stored with true as the second argument, where SetChatDisplayedAsync
            // passes false.
            if (!_historie.Chats.TryGetValue(otherParty.Bare, out Chat? chat))
            {
                chat = new()
                {
                    OtherParty = otherParty
                };
                chat.SetDisplayed(true);
                _historie.Chats.Add(otherParty.Bare, chat);
            }
            chat.Secure = secure;
            await _applicationBase.XMPPInterface.StoreChatSecureAsync(chat, true);
        }
        catch (Exception ex)
        {
            log.Error("", ex);
        }
        finally
        {
            s_mutex.Release();
        }
    }
}
