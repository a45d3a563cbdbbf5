/*
 * Message type with no data, identified only by its static ID string.
 */
namespace DatevWrapper.IPC.Messages
{
    public class ServiceRunningNotification
    {
        public static string ID = "ServiceRunningNotification";
    }
}
