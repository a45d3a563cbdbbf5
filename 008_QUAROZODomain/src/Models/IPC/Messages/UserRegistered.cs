/*
 * Type with no instance members, only a public static ID string equal to its class name.
 */
namespace QUAROZO.Domain.Models.IPC.Messages
{
    public class UserRegistered
    {
        public static string ID = "UserRegistered";

        public UserRegistered()
        {
        }
    }
}
