namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    /// <summary>
    /// Message to the e-mail add-in that announces an incoming call.
    /// </summary>
    public class IncomingCall
    {
        /// <summary>
        /// ID names the message type on the channel.
        /// </summary>
        public static string ID = "IncomingCall";

        /// <summary>
        /// Gets or sets CallerName.
        /// </summary>
        public string CallerName { get; set; }
        /// <summary>
        /// Gets or sets CallerNumber.
        /// </summary>
        public string CallerNumber { get; set; }
        /// <summary>
        /// Gets or sets Direction.
        /// </summary>
        public int Direction { get; set; }
        /// <summary>
        /// Gets or sets CallID.
        /// </summary>
        public int CallID { get; set; }

        public IncomingCall()
        {
        }
    }
}
