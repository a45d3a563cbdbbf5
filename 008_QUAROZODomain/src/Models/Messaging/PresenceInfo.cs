/*
 * Plain holder for a presence entry: Jid string, state, status text, source, ValidUntil and
 * OnPhone.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public class PresenceInfo
    {
        public string Jid { get; set; }
        public int State { get; set; }
        public string Statemessage { get; set; }
        public int Source { get; set; }
        public long ValidUntil { get; set; }
        public bool OnPhone { get; set; }
    }
}
