namespace QUAROZO.Domain.Models.IPC.Messages
{
    /// <summary>
    /// Message announcing an incoming call on the general channel.
    /// </summary>
    public class IncomingCall
    {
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
