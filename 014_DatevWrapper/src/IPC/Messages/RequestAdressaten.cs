/*
 * Message type with no data, identified only by its static ID string.
 */
using System.Windows.Forms;

namespace DatevWrapper.IPC.Messages
{
    public class RequestAdressaten
    {
        public static string ID = "RequestAdressaten";
    }
}
