/*
 * Maps one row of the Attachment table, which links a message id to a stored file name, a local
 * path and a descriptor string.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("Attachment")]
    public class Attachment
    {
        public long Id { get; set; }
        public string MessageId { get; set; }
        public string Filename { get; set; }
        public string Filepath { get; set; }
        public string AttachmentDescriptor { get; set; }
    }
}
