/*
 * Roster entry holding a Jid string, name, integer subscription type and an initial-subscription
 * flag. It is built either from explicit values or from a RosterItemJSON. The RosterItemJSON path
 * maps address, name and subs_type, ignores address_full and always sets InitialSubscriptionDone
 * to true.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public class RosterItem
    {
        public RosterItem(string jid, string name, int subscription, bool initialSubscriptionDone)
        {
            this.Jid = jid;
            this.Name = name;
            this.SubscriptionType = subscription;
            this.InitialSubscriptionDone = initialSubscriptionDone;
        }

        public RosterItem(RosterItemJSON rosterItemJSON)
        {
            this.Jid = rosterItemJSON.address;
            this.Name = rosterItemJSON.name;
            this.SubscriptionType = rosterItemJSON.subs_type;
            this.InitialSubscriptionDone = true;
        }

        public string Jid { get; set; }

        public string Name { get; set; }

        public int SubscriptionType { get; set; }

        public bool InitialSubscriptionDone { get; set; }
    }
}
