namespace QUAROZO.Domain.Models.IPC.Messages
{
    /// <summary>
    /// Message that clears a call on the general channel.
    /// </summary>
    public class ClearCall
    {
        public static string ID = "ClearCall";

        /// <summary>
        /// Gets or sets CallId.
        /// </summary>
        public int CallId { get; set; }

        public ClearCall()
        {
        }
    }
}
