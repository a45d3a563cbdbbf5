namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    /// <summary>
    /// Message that asks to open a chat with Address.
    /// </summary>
    public class OpenChat
    {
        public static string ID = "OpenChat";

        /// <summary>
        /// Gets or sets Address.
        /// </summary>
        public string Address { get; set; }

        public OpenChat()
        {
        }
    }
}
