/*
 * Maps one row of the Contact table; SettingsController.PopulateContact fills it from a messaging
 * Kontakt.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.Settings
{
    [Table("Contact")]
    public class Contact
    {
        public long Id { get; set; }
        public string Jid { get; set; }
        public string Name { get; set; }
        public long? PermanentMUC { get; set; }
        public long? Type { get; set; }
        public long? State { get; set; }
        /// <summary>
        /// Holds the Ticks value of the contact's LastChatTime, as PopulateContact writes it.
        /// </summary>
        public long? LastChatTime { get; set; }
    }
}
