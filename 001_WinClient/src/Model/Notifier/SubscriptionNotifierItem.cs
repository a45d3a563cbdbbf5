/*
 * Notifier item for subscription requests; GroupSortId is a fixed static group key shared by all
 * instances.
 */
namespace WinClient.Model.Notifier
{
    public class SubscriptionNotifierItem : NotifierItem
    {
        public static readonly string GroupSortId = "N";

        public SubscriptionNotifierItem()
        {
            
        }
    }
}
