/*
 * Holds a call number, a caller string and a state from the nested States enum. The enum members
 * have explicit values 1 to 7, so a newly constructed instance has State 0, which matches no named
 * member.
 */
namespace QUAROZO.Domain.Models.IPC.Messages
{
    public class CallState
    {
        public static string ID = "CallState";

        /// <summary>
        /// Gets or sets CallID.
        /// </summary>
        public int CallID { get; set; }
        /// <summary>
        /// Gets or sets CallerId.
        /// </summary>
        public string CallerId { get; set; }
        public CallState.States State { get; set; }

        public enum States
        {
            Ringing = 1,
            Incoming = 2,
            Talking = 3,
            Busy = 4,
            Free = 5,
            WrongNumber = 6,
            Hold = 7
        }

        public CallState()
        {
        }
    }
}
