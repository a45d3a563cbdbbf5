/*
 * Type with no instance members, only a public static ID string equal to its class name.
 */
namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    public class Speeddials
    {
        public static string ID = "Speeddials";

        public Speeddials()
        {
        }
    }
}
