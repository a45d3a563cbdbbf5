/*
 * Message type with no data, identified only by its static ID string.
 */
namespace DatevWrapper.IPC.Messages
{
    public class RequestInstitutionen
    {
        public static string ID = "RequestInstitutionen";
    }
}
