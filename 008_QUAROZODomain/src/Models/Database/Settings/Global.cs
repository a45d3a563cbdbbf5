/*
 * Maps one row of the Globals table, a string value stored under a string Key that SetGlobal and
 * GetGlobal look up.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("Globals")]
    public class Global
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
