namespace QUAROZO.Domain.Models.Contacts
{
    public class PresenceState
    {
        /// <summary>
        /// The own presence as a status light shows it: the PEP states 0..3, then on the phone and
        /// ringing.
        /// </summary>
        public enum PresenceStatus
        {
            offline = 0,
            available = 1,
            away = 2,
            dnd = 3,
            onphone = 4,
            ringin = 5
        }
    }
}
