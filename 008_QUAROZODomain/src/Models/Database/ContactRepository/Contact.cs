using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    /// <summary>
    /// Entity mapped to the "Contact" table; one replicated phone book entry. SourceId is the
    /// UniqueId of the contact source it came from, OriginalId the entry's id in that source.
    /// </summary>
    [Table("Contact")]
    public class Contact
    {
        public long Id { get; set; }
        public string OriginalId { get; set; }
        public string SourceId { get; set; }
        public long? Source { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Company { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Jid { get; set; }

        public virtual ICollection<Number> Numbers { get; set; } = new List<Number>();
    }
}
