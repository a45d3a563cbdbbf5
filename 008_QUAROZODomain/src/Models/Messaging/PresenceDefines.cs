/*
 * Integer constants in three groups for presence states, phone states and CTI call states, whose
 * ranges overlap.
 */
namespace QUAROZO.Domain.Models.Messaging
{
    public static class PresenceDefines
    {
        // Presence States from the PresenceManagerX
        public const int PEP_STATE_UNKNOWN     = 0;
        public const int PEP_STATE_AVAILABLE   = 1;
        public const int PEP_STATE_AWAY        = 2;
        public const int PEP_STATE_DND         = 3;
        public const int PEP_STATE_ONPHONE     = 4;
        public const int PEP_STATE_RINGING     = 5;

        /// <summary>
        /// These reuse 0–2 from the presence states above, so a number means something only
        /// together with its group.
        /// </summary>
        public const int PEP_PHONE_STATE_UNKNOWN = 0;
        public const int PEP_PHONE_STATE_FREE    = 1;
        public const int PEP_PHONE_STATE_CALL    = 2;

        // CTI Call States
        public const int PHONE_STATE_UNKNOWN = -1;
        /// <summary>
        /// CTI values start at 10, with -1 for unknown, so they never collide with the presence
        /// values 0–5.
        /// </summary>
        public const int PHONE_STATE_IDLE    = 10;
        public const int PHONE_STATE_RINGING = 11;
        public const int PHONE_STATE_BUSY    = 12;

    }
}
