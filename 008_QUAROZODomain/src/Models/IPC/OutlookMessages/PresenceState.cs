namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    /// <summary>
    /// Presence state with its status text, sent to the e-mail add-in.
    /// </summary>
    public class PresenceState
    {
        public static string ID = "PresenceState";

        /// <summary>
        /// Gets or sets Message.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Gets or sets State.
        /// </summary>
        public int State { get; set; }

        public PresenceState()
        {
        }
    }
}
