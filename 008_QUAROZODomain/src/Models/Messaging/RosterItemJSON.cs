/*
 * Lowercase properties feed RosterItem's constructor, which reads every field except address_full.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public class RosterItemJSON
    {
        public string address { get; set; }

        public string address_full { get; set; }

        public string name { get; set; }

        public int subs_type { get; set; }
    }
}
