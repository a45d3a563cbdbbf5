/*
 * Key-value setting row with a description, mapped to the RepositorySettings table.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    [Table("RepositorySettings")]
    public class RepositorySetting
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
