/*
 * Data shape for extended call information: a forbidden flag, line status, direction, an optional
 * duration in seconds and a SIP user name. It also holds the two parties A and B, each with
 * number, name and channel. Both levels carry an open dictionary of extra properties.
 */
using System.Collections.Generic;

namespace QUAROZO.Domain.Models.Others
{
    public class ExtendedCallInfo
    {
        public IDictionary<string, object>? AdditionalProperties;

        public bool Forbidden { get; set; }
        /// <summary>
        /// Nullable, so a missing duration stays distinct from zero seconds.
        /// </summary>
        public int? CallTimeSeconds { get; set; }
        public LineStatusEnum LineStatus { get; set; }
        public CallDirectionEnum CallDirection { get; set; }
        public CallerInfo? CallerA { get; set; }
        public CallerInfo? CallerB { get; set; }

        public string? SipUserName { get; set; }

        public enum LineStatusEnum
        {
            Idle = 0,
            Ringing = 1,
            Talking = 2,
            Unknown = 3
        }

        public enum CallDirectionEnum
        {
            Incoming = 0,
            Outgoing = 1
        }

        public class CallerInfo
        {
            public IDictionary<string, object>? AdditionalProperties;

            public string? Number { get; set; }

            public string? Name { get; set; }

            public string? Channel { get; set; }
        }
    }
}
