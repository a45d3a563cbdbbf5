namespace QUAROZO.Domain.Models.IPC.OutlookMessages
{
    /// <summary>
    /// Phone state sent over the e-mail add-in channel.
    /// </summary>
    public class PhoneState
    {
        public static string ID = "PhoneState";

        /// <summary>
        /// Gets or sets Number.
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Gets or sets State.
        /// </summary>
        public int State { get; set; }

        public PhoneState()
        {
        }
    }
}
