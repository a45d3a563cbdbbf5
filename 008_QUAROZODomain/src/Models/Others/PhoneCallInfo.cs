namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// The call shown on a headset: its call id, number and name, and where it stands.
    /// </summary>
    public class PhoneCallInfo
    {
        public enum PhoneCallStatus
        {
            Idle,
            Ringing,
            Connected
        }

        public int CallId { get; set; } = -1;
        public string Number { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public PhoneCallStatus Status { get; set; } = PhoneCallStatus.Idle;
    }
}
