/*
 * Maps one row of the RosterItems table, keyed by a Jid and carrying a name and subscription
 * state.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("RosterItems")]
    public class RosterItem
    {
        public long Id { get; set; }
        public string Jid { get; set; }
        /// <summary>
        /// SubscriptionState and InitialSubscriptionDone are non-nullable longs, so EF treats both
        /// columns as required.
        /// </summary>
        public long SubscriptionState { get; set; }
        public long InitialSubscriptionDone { get; set; }
        public string Name { get; set; }
    }
}
