/*
 * Maps one row of the HotKey table, which binds a numeric ActionId to a shortcut string with
 * optional extra data.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("HotKey")]
    public class HotKey
    {
        public long Id { get; set; }
        public long ActionId { get; set; }
        public string Shortcut { get; set; }
        public string ExtraData { get; set; }
    }
}
