namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    /// <summary>
    /// Message to the e-mail add-in that clears a call.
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
