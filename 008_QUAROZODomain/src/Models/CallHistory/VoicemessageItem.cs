/*
 * A timeline entry for one voicemail: ids, duration, queue, caller data and a file path computed
 * under the voicemail folder. SetContacts stores a contact list, merges it, and folds the merged
 * numbers into the inherited number list under a lock shared by every instance.
 * FallbackFillNameAndNumber fills a blank caller name or number from the raw caller id.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QUAROZO.Domain.Models.CallHistory;

public class VoicemessageItem : TimelineItem
{
    #region MemberVariables

    /// <summary>
    /// Static, so only one SetContacts runs at a time across all voicemail items, not just per
    /// item.
    /// </summary>
    private static readonly SemaphoreSlim mutexContacts = new SemaphoreSlim(1, 1);
    private List<ContactNextGeneration> _contacts;
    #endregion
    #region Properties

    public int Id { get; set; }
    public int Duration { get; set; }
    public int MsgNum { get; set; }
    public int QueueID { get; set; }
    public string CallerID { get; set; }
    public string CallerName { get; set; }
    public string CallerNumber { get; set; }
    public string QueueName { get; set; }
    public string EstimatedEmail { get; set; }
    public string EstimatedFullNumber { get; set; }
    public bool NewMessage { get; set; }
    /// <summary>
    /// Example: Id 17 yields the voicemail folder path followed by \17.wav.
    /// </summary>
    public string Filepath => Constants.VoicemessagesPath + "\\" + Id.ToString() + ".wav";
    public string FullContactInfo
    {
        get
        {
            // A whitespace-only name counts as missing and falls back to the number, which may
            // itself be null.
            if (string.IsNullOrWhiteSpace(CallerName))
            {
                return CallerNumber;
            }
            else
            {
                return CallerName;
            }
        }
    }
    #endregion

    public void SetContacts(List<ContactNextGeneration> contacts)
    {
        mutexContacts.Wait();

        _contacts = contacts;
        _mergedContact = ContactNextGeneration.MergeContacts(_contacts);
        // Created on first use. Later calls keep the existing list and add to it, so numbers from
        // earlier calls are not removed.
        if (_numbers == null)
        {
            _numbers = new List<ContactNumber>();
        }
        if (_mergedContact != null)
        {
            foreach (var number in _mergedContact.Numbers)
            {
                // A number already present only has its Type updated from the matching merged
                // number; numbers not yet present are appended.
                var firstNumber = _numbers.FirstOrDefault(s => s.Number == number.Number);
                if (firstNumber != null)
                {
                    // The found entry has the same Number as the merged one, so this skips blank
                    // numbers and leaves their Type alone.
                    if (!string.IsNullOrWhiteSpace(firstNumber.Number))
                    {
                        firstNumber.Type = number.Type;
                    }
                }
                else
                {
                    _numbers.Add(number);
                }
            }
        }

        mutexContacts.Release();
        // Raised after Release, so handlers run without holding the shared semaphore.
        OnPropertyChanged("");
    }

    /// <summary>
    /// Fills only blank fields from the parsed caller id, so values that are already set win,
    /// then gives the holder's Name and Number the caller's, as call-history items have theirs.
    /// </summary>
    public void FallbackFillNameAndNumber()
    {
        var callerIdTuple = Utils.ParseVoicemailCallerId(CallerID);
        if (string.IsNullOrWhiteSpace(CallerName))
        {
            CallerName = callerIdTuple.Item1;
        }

        if (string.IsNullOrWhiteSpace(CallerNumber))
        {
            CallerNumber = callerIdTuple.Item2;
        }

        Name = CallerName;
        Number = CallerNumber;
    }
}
