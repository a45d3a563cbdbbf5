/*
 * Entity Framework Core row in the Number table holding one phone number's raw and E.164 text,
 * linked to a Contact through the nullable ContactId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace QUAROZO.Domain.Models.Database.ContactRepository
{
    #region Numbers

    [Table("Number")]
    public class Number
    {
        public long Id { get; set; }
        public long? ContactId { get; set; }
        public long? IsDefault { get; set; }
        public long? Type { get; set; }
        public string Value { get; set; }
        public string UnknownTypeString { get; set; }
        public string ValueE164 { get; set; }

        public virtual Contact Contact { get; set; }
    }

    #endregion
}
