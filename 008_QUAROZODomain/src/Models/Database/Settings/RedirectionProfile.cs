/*
 * Maps one row of the RedirectionProfile table, a named profile that stores call redirection rules
 * twice: once for internal calls and once for external calls.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("RedirectionProfile")]
    public class RedirectionProfile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The Intern fields and the Extern fields mirror each other one for one: an action and
        /// target number for busy, a delay, an action and target number for unreachable, and an
        /// optional additional number to ring.
        /// </summary>
        public long? InternActionBusy { get; set; }
        public string InternTargetNumberBusy { get; set; }
        public long? InternDelay { get; set; }
        public long? InternActionUnaccessible { get; set; }
        public string InternTargetNumberUnaccessible { get; set; }
        public long? InternRingAdditionalNumber { get; set; }
        public string InternAdditionalNumber { get; set; }
        public long? ExternActionBusy { get; set; }
        public string ExternTargetNumberBusy { get; set; }
        public long? ExternDelay { get; set; }
        public long? ExternActionUnaccessible { get; set; }
        public string ExternTargetNumberUnaccessible { get; set; }
        public long? ExternRingAdditionalNumber { get; set; }
        public string ExternAdditionalNumber { get; set; }
        /// <summary>
        /// Active and Standard are nullable integer flags rather than booleans.
        /// </summary>
        public long? Active { get; set; }
        public long? Standard { get; set; }
    }
}
