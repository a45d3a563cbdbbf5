/*
 * Maps one row of the EventConnector table: a named connector tied to a plugin id, with a string
 * UniqueId beside the numeric key and a nullable Active flag.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("EventConnector")]
    public class EventConnector
    {
        public long Id { get; set; }
        public string UniqueId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PluginId { get; set; }
        public long? Active { get; set; }
    }
}
