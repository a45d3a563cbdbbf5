/*
 * Maps one row of the ContactSource table: a named source tied to a plugin, with its sort
 * position, active flag and the state of its replication runs.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("ContactSource")]
    public class ContactSource
    {
        public long Id { get; set; }
        /// <summary>
        /// UniqueId is a string identifier kept apart from the numeric table key Id.
        /// </summary>
        public string UniqueId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PluginId { get; set; }
        public long? Type { get; set; }
        public long? SortIndex { get; set; }
        public long? Active { get; set; }
        /// <summary>
        /// All replication and run-state fields are nullable integers, so each can be left unset on
        /// its own.
        /// </summary>
        public long? ReplicationSchedule { get; set; }
        public long? ReplicationCyclicValue { get; set; }
        public long? ReplicationCyclicUnit { get; set; }
        public long? LastRun { get; set; }
        public long? ReplicationRunning { get; set; }
        public long? LastRunFailed { get; set; }
        public long? LastRunFailedTimestamp { get; set; }
    }
}
