/*
 * Type with no instance members, only a public static ID string equal to its class name.
 */
namespace QUAROZO.Domain.Models.IPC.DatevMessages
{
    public class RequestAdressaten
    {
        public static string ID = "RequestAdressaten";

        public RequestAdressaten()
        {
        }
    }
}
