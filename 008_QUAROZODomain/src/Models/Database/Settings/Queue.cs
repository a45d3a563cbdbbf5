/*
 * Maps one row of the Queue table, holding only its key and a nullable ForcedLogoutAt value.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("Queue")]
    public class Queue
    {
        public long Id { get; set; }
        public long? ForcedLogoutAt { get; set; }
    }
}
