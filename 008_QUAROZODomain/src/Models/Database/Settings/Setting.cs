/*
 * Maps one row of the Settings table, a value stored under a string Key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("Settings")]
    public class Setting
    {
        public long Id { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// PopulateSetting fills exactly one of StringValue and IntValue and sets the other to
        /// null.
        /// </summary>
        public string StringValue { get; set; }
        public long? IntValue { get; set; }
    }
}
