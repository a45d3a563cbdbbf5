/*
 * Keeps an in-memory list of Kurzwahl entries, ordered by id and loaded from the REST web service,
 * and keeps SIP presence subscriptions and XMPP state dumps in step with it. One static semaphore,
 * shared by every instance, guards the list. LoadSpeeddialsAsync replaces the list, raises
 * OnSpeeddialsChanged and sets the static wait handle. The SIP and XMPP connect handlers wait on
 * that handle on a pool thread, so they act only after the first load has finished or failed.
 * SaveSpeeddialAsync merges one entry into a fresh copy of the list, uploads it and subscribes its
 * number, while GetSpeeddialsAsync can pad id gaps with placeholder entries.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Phone;

namespace QUAROZO.Domain.Services.Speeddials;

public class SpeeddialHandler : IDisposable
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly ApplicationBaseX _applicationBase;
    /// <summary>
    /// Static, so all instances share one lock; SemaphoreSlim is not reentrant, so code holding it
    /// must not call AddSpeeddial, RemoveSpeeddial, SubscribeSpeeddials or GetSpeeddialsAsync.
    /// </summary>
    private static readonly SemaphoreSlim s_mutex = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Set to null by a load whose web-service result is null or is not a List; GetSpeeddialsAsync
    /// then returns null.
    /// </summary>
    private System.Collections.Generic.List<Kurzwahl> _speeddials = new System.Collections.Generic.List<Kurzwahl>();
    /// <summary>
    /// Manual-reset, so once it is set it stays signalled until something resets it, and every
    /// later WaitOne returns at once.
    /// </summary>
    public static EventWaitHandle SpeeddialsLoadedWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

    /// <summary>
    /// Attaches to the singleton's application-wide events; Dispose detaches the same three
    /// handlers, and until then the event source keeps this instance reachable.
    /// </summary>
    public SpeeddialHandler()
    {
        _applicationBase = ApplicationBaseX.Instance();
        _applicationBase.EVENTS.SipConnected += OnSipConnected;
        _applicationBase.EVENTS.OnSpeeddialsChanged += OnSpeeddialsChanged;
        _applicationBase.EVENTS.XmppConnected += OnXmppConnected;
    }

    public void Dispose()
    {
        _applicationBase.EVENTS.SipConnected -= OnSipConnected;
        _applicationBase.EVENTS.OnSpeeddialsChanged -= OnSpeeddialsChanged;
        _applicationBase.EVENTS.XmppConnected -= OnXmppConnected;
    }

    private void OnSipConnected(object sender, EventArgs e)
    {
        // Runs on a pool thread because WaitOne blocks until the first speed-dial load completes,
        // which would otherwise stall the thread raising the event.
        Task.Run((Action)delegate
        {
            SpeeddialsLoadedWaitHandle.WaitOne();
            SubscribeSpeeddials();
        });
    }

    private void OnXmppConnected(Jid myJid)
    {
        Task.Run((Action)delegate
        {
            SpeeddialsLoadedWaitHandle.WaitOne();
            PEPStatusHandler.Instance().DumpStates();
            PhoneStateHandler.Instance().DumpStates();
        });
    }

    /// <summary>
    /// LoadSpeeddialsAsync raises this after each successful load; it runs on the raiser's thread
    /// and acts only for the connections that are currently up.
    /// </summary>
    private void OnSpeeddialsChanged(object sender, EventArgs e)
    {
        if (_applicationBase.ConnectionManager.SipConnected)
        {
            SubscribeSpeeddials();
        }
        if (_applicationBase.XmppConnected)
        {
            PEPStatusHandler.Instance().DumpStates();
            PhoneStateHandler.Instance().DumpStates();
        }
    }

    #region Local Management

    /// <summary>
    /// Entries with a null or whitespace number are skipped; each call runs SubscribeNumber again
    /// for every remaining number.
    /// </summary>
    private void SubscribeSpeeddials()
    {
        // The semaphore is released in finally, even if SubscribeNumber throws.
        s_mutex.Wait();
        try
        {
            log.Debug("Register speeddials for SIP presence");
            foreach (Kurzwahl speeddial in _speeddials)
            {
                if (!string.IsNullOrWhiteSpace(speeddial.Number))
                {
                    _applicationBase.SIPInterface.SubscribeNumber(speeddial.Number);
                }
            }
        }
        finally
        {
            s_mutex.Release();
        }
    }

    /// <summary>
    /// Inserts before the first entry with a larger id: ids [1, 3, 5] plus id 4 give index 2 and
    /// [1, 3, 4, 5], and with no larger id the entry is appended. An equal id is not replaced, so
    /// the new entry lands right after the existing one.
    /// </summary>
    public void AddSpeeddial(Kurzwahl speeddial)
    {
        s_mutex.Wait();
        try
        {
            // Kept sorted by id: GetSpeeddialsAsync fills id gaps with placeholders in list order.
            int index = _speeddials.FindIndex((Kurzwahl x) => x.Id > speeddial.Id);
            if (index >= 0)
            {
                _speeddials.Insert(index, speeddial);
            }
            else
            {
                _speeddials.Add(speeddial);
            }
        }
        finally
        {
            s_mutex.Release();
        }
    }

    /// <summary>
    /// Removes every entry with that id, duplicates included; an id with no match changes nothing.
    /// </summary>
    public void RemoveSpeeddial(int id)
    {
        s_mutex.Wait();
        try
        {
            _speeddials.RemoveAll((Kurzwahl x) => x.Id == id);
        }
        finally
        {
            s_mutex.Release();
        }
    }

    #endregion

    #region WebApi Management

    /// <summary>
    /// Starts from a gap-free snapshot and builds the list to upload. If the snapshot has an entry
    /// with the same id, that entry is replaced when the new one is not empty, and the local list
    /// is updated to match. If that id is being emptied, modified stays false, so the entry is left
    /// out of the upload and removed locally through RemoveSpeeddial. If no entry had the id, a
    /// non-empty entry is appended to both lists. Nothing is uploaded when the snapshot is null.
    /// </summary>
    public async Task SaveSpeeddialAsync(Kurzwahl speeddial)
    {
        var unfilteredValues = await GetSpeeddialsAsync(withPlaceholders: false);

        if (unfilteredValues != null)
        {
            System.Collections.Generic.ICollection<Kurzwahl> newList = new System.Collections.Generic.List<Kurzwahl>();
            bool modified = false;
            foreach (Kurzwahl dial in unfilteredValues)
            {
                if (dial.Id == speeddial.Id)
                {
                    if (!speeddial.IsEmpty())
                    {
                        newList.Add(speeddial);
                        modified = true;
                        // The lock is taken only around the local update, because
                        // GetSpeeddialsAsync has already released it and AddSpeeddial and
                        // RemoveSpeeddial below take it themselves.
                        s_mutex.Wait();
                        try
                        {
                            int index = _speeddials.FindIndex((Kurzwahl x) => x.Id == speeddial.Id);
                            if (index >= 0)
                            {
                                _speeddials[index] = speeddial;
                            }
                            else
                            {
                                _speeddials.Add(speeddial);
                            }
                        }
                        finally
                        {
                            s_mutex.Release();
                        }
                    }
                }
                else
                {
                    newList.Add(dial);
                }
            }

            if (!modified)
            {
                if (!speeddial.IsEmpty())
                {
                    newList.Add(speeddial);
                    AddSpeeddial(speeddial);
                }
                else
                {
                    RemoveSpeeddial(speeddial.Id);
                }
            }

            // A null task from the web service counts as completed.
            await (RESTWebservice.Instance().SetProvisionedQuickdiallingsAsync(newList, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.CompletedTask);
            // Subscribes the saved number at once, without waiting for a reload; an emptied entry
            // with a blank number subscribes nothing.
            if (!string.IsNullOrWhiteSpace(speeddial.Number))
            {
                _applicationBase.SIPInterface.SubscribeNumber(speeddial.Number);
            }
        }
    }

    /// <summary>
    /// Returns a new list holding the same entry objects, or null when the list is null. With
    /// placeholders, i is the expected next id, starting at 1, and each missing id gets a
    /// Platzhalter entry. For ids [1, 4]: 1 is added, then i becomes 2, so 4 &gt; 2 adds
    /// placeholders 2 and 3, i becomes 4, and 4 is added.
    /// </summary>
    public async Task<System.Collections.Generic.List<Kurzwahl>> GetSpeeddialsAsync(bool withPlaceholders, bool reload = false)
    {
        if (reload)
        {
            LoadSpeeddialsAsync(_applicationBase.ApplicationShutdowncancellationToken);
        }

        s_mutex.Wait();
        System.Collections.Generic.List<Kurzwahl> speeddials = new System.Collections.Generic.List<Kurzwahl>();
        try
        {
            if (_speeddials == null)
            {
                return null;
            }

            var i = 0;
            foreach (Kurzwahl dial in _speeddials)
            {
                if (withPlaceholders)
                {
                    i++;
                    if (dial.Id > i)
                    {
                        for (int index = 0; index < dial.Id - i; index++)
                        {
                            var emptyDial = new Kurzwahl { Platzhalter = true, Id = i + index };
                            speeddials.Add(emptyDial);
                        }

                        i = dial.Id;
                    }
                }

                speeddials.Add(dial);
            }
        }
        finally
        {
            s_mutex.Release();
        }


        return speeddials;
    }

    /// <summary>
    /// The whole list is replaced under the lock. On failure the wait handle is still set, so
    /// waiting connect handlers go on, and the exception is rethrown without raising the change
    /// event. On success the event fires only after the lock is released, which matters because
    /// OnSpeeddialsChanged calls SubscribeSpeeddials, and that takes the same lock.
    /// </summary>
    public async Task LoadSpeeddialsAsync(CancellationToken cancellationToken)
    {
        await s_mutex.WaitAsync(cancellationToken);
        log.Debug("LoadSpeeddialsAsync");
        try
        {
            // A null task becomes a null result, and a result that is not a List<Kurzwahl> also
            // leaves the field null.
            _speeddials = (await (RESTWebservice.Instance().GetProvisionedQuickdiallingsAsync(cancellationToken, false) ?? Task.FromResult((System.Collections.Generic.ICollection<Kurzwahl>)null))) as System.Collections.Generic.List<Kurzwahl>;
        }
        catch
        {
            SpeeddialsLoadedWaitHandle.Set();
            throw;
        }
        finally
        {
            s_mutex.Release();
        }

        _applicationBase.EVENTS.RaiseOnSpeeddialsChanged(new EventArgs());
        SpeeddialsLoadedWaitHandle.Set();
        log.DebugEx(3, "<-- LoadSpeeddialsAsync");
    }

    /// <summary>
    /// Keeps the XMPP roster in line with an edit. A deleted entry (null new) removes the old Jid.
    /// A changed Jid removes the old one when there was an old entry and subscribes the new one. An
    /// unchanged Jid does nothing.
    /// </summary>
    public async Task SpeeddialEdited(Kurzwahl oldSpeeddial, Kurzwahl newSpeeddial)
    {
        if (newSpeeddial == null)
        {
            // deleted
            await _applicationBase.XMPPInterface.RemoveFromRosterAsync(Utils.CreateJid(oldSpeeddial.Jid));
        }
        else if (oldSpeeddial?.Jid != newSpeeddial.Jid)
        {
            if (oldSpeeddial != null)
            {
                await _applicationBase.XMPPInterface.RemoveFromRosterAsync(Utils.CreateJid(oldSpeeddial.Jid));
            }

            await _applicationBase.RosterManager.SubscribeAsync(Utils.CreateJid(newSpeeddial.Jid), string.Empty);
        }
    }

    #endregion


}
