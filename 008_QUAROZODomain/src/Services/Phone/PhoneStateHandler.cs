/*
 * Keeps the latest state reported for each phone number and passes each change on.
 * HandlePhoneState stores the state in a cache guarded by a static semaphore. When the number is
 * the application's own number, it also updates CurrentPhoneStatus and raises the own-status
 * event. It then raises the general status event and, when an Outlook plug-in is attached, sends
 * the change to it as JSON. DumpStates and RequestState replay cached states as status events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.IPC.OutlookMessages;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Services.Phone
{
    public class PhoneStateHandler
    {
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// HandlePhoneState writes this only when the reported number is the own number, and it
        /// keeps its default until then.
        /// </summary>
        public ContactStatus.Phone CurrentPhoneStatus { get; set; }

        private static readonly LoggerService log = LoggerService.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a phone number to the last state received for it, holding at most one state per
        /// number.
        /// </summary>
        private Dictionary<string, ContactStatus.Phone> _phoneStateCache = new Dictionary<string, ContactStatus.Phone>();
        private static readonly SemaphoreSlim s_stateCacheMutex = new SemaphoreSlim(1, 1);

        private PhoneStateHandler()
        {
            _applicationBase = ApplicationBaseX.Instance();
        }

        public static PhoneStateHandler Instance()
        {
            return Singleton<PhoneStateHandler>.Instance;
        }

        public void HandlePhoneState(string number, QUAROZO.Domain.Models.Contacts.ContactStatus.Phone state)
        {
            log.DebugEx(1, "HandlePhoneState: " + number + ", " + Convert.ToString(state));

            if (string.IsNullOrWhiteSpace(number))
            {
                return;
            }

            // Remove followed by Add replaces any earlier state for the number, so a repeated
            // report for the same number overwrites it rather than throwing on a duplicate key.
            s_stateCacheMutex.Wait();
            _phoneStateCache.Remove(number);
            _phoneStateCache.Add(number, state);
            s_stateCacheMutex.Release();

            // Plain string equality, so the number must match MyNumber character for character to
            // count as the own line.
            if (_applicationBase.MyNumber == number)
            {
                CurrentPhoneStatus = state;
                _applicationBase.EVENTS.RaiseMyPhoneStatusChanged(state);
            }
            _applicationBase.EVENTS.RaisePhoneStatusChanged(number, state);

            // The state is sent as its integer enum value, wrapped in a PhoneState object under
            // the PhoneState message id.
            if (_applicationBase.OutlookPlug != null)
            {
                _applicationBase.OutlookPlug.SendMessage(PhoneState.ID, JsonConvert.SerializeObject(new PhoneState()
                {
                    Number = number,
                    State = (int)state
                }));
            }
        }

        public void DumpStates()
        {
            s_stateCacheMutex.Wait();
            try
            {
                // Events are raised while the semaphore is held, and SemaphoreSlim does not allow
                // re-entry, so a handler must not call back into this class on the same thread.
                foreach (var item in _phoneStateCache)
                {
                    _applicationBase.EVENTS.RaisePhoneStatusChanged(item.Key, item.Value);
                }
            }
            finally
            {
                s_stateCacheMutex.Release();
            }
        }

        public void RequestState(string number)
        {
            s_stateCacheMutex.Wait();
            try
            {
                if (!string.IsNullOrWhiteSpace(number))
                {
                    // A number that was never reported produces no event, so the caller gets no
                    // reply for it.
                    if (_phoneStateCache.TryGetValue(number, out var state))
                    {
                        _applicationBase.EVENTS.RaisePhoneStatusChanged(number, state);
                    }
                }
            }
            finally
            {
                s_stateCacheMutex.Release();
            }
        }
    }
}
