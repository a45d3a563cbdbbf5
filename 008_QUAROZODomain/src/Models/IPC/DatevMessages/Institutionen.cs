/*
 * Type with no instance members, only a public static ID string equal to its class name.
 */
using QUAROZO.Domain.Models.Datev;



namespace QUAROZO.Domain.Models.IPC.DatevMessages
{
    public class Institutionen
    {
        public static string ID = "Institutionen";

        public Institutionen()
        {
        }
    }
}
