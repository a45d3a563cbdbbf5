/*
 * Holds the state of a single phone call: the remote party, CTI target, redirect details, state,
 * type, direction, flags, timestamps and the DatevCallData payload. The constructor starts every
 * call as Idle and non-conference, with an undefined end reason. It also gives each instance a
 * fresh GUID as UniqueId, so calls can be told apart before Id is set.
 */
using System;
using Datev.Cti.Buddylib;
using QUAROZO.Domain.Models.Datev;
using static QUAROZO.Domain.Services.Phone.Telephony;

namespace QUAROZO.Domain.Models.Phone
{
    public class Call
    {
        public int Id { get; set; }
        public string UniqueId { get; set; }
        public String Name { get; set; }
        public String Number { get; set; }
        /// <summary>
        /// e.g. Office
        /// or Home
        /// </summary>
        public String CtiTarget { get; set; }

        /// <summary>
        /// the local redirect number (e.g. for CallQueues, not for diverting)
        /// </summary>
        public String RedirectName { get; set; }
        public String RedirectNumber { get; set; }

        public CallStateType CallState { get; set; }
        public CallType CallType { get; set; }
        public CallDirectionType CallDirection { get; set; }
        public bool IsEarlyMedia { get; set; }
        public bool IsConference { get; set; }

        public bool Focussed { get; set; }
        public CallEndReason CallEndReason { get; set; }

        /// <summary>
        /// None of the three times is set by the constructor, so each stays DateTime.MinValue until
        /// assigned.
        /// </summary>
        public DateTime ConnectedTime { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public CallData DatevCallData { get; set; }

        public Call()
        {
            CallState = CallStateType.Idle;
            IsConference = false;
            CallEndReason = CallEndReason.CallEndReasonUndefined;
            UniqueId = Guid.NewGuid().ToString();
        }
    }
}
