/*
 * Actions a hot key can trigger, each given an explicit number, mostly in steps of 100.
 */
namespace QUAROZO.Domain.Models.Others
{
    public enum HotKeyActionType
    {
        HOT_KEY_FUNC_PHONE_OFF       = 100,
        HOT_KEY_FUNC_PHONE_ON        = 200,
        HOT_KEY_FUNC_BRING_TO_FRONT  = 300,
        HOT_KEY_FUNC_SEND_SMS        = 400,
        HOT_KEY_FUNC_SEND_IM         = 500,
        HOT_KEY_FUNC_SWITCH_AUDIO_PROFILE  = 600,
        HOT_KEY_FUNC_TOGGLE_CTI            = 700,
        HOT_KEY_FUNC_OPEN_CONTACTS         = 800,
        /// <summary>
        /// Presence actions jump to 2500, so no members fall between 800 and 2500.
        /// </summary>
        HOT_KEY_FUNC_PRESENCE_AVAILABLE    = 2500,
        HOT_KEY_FUNC_PRESENCE_AWAY         = 2600,
        HOT_KEY_FUNC_PRESENCE_DND          = 2700,
        HOT_KEY_FUNC_OPEN_SETTINGS         = 2800,
        HOT_KEY_FUNC_DIAL_HIGHLIGHTED_NUMBER = 2900,
        HOT_KEY_FUNC_QUEUE_LOGIN = 3000,
        HOT_KEY_FUNC_QUEUE_LOGOUT =3100,
        HOT_KEY_FUNC_OPEN_FAVORITES = 3200,
        HOT_KEY_FUNC_OPEN_CALLLIST = 3300,
        HOT_KEY_FUNC_MUTE = 3400,
        /// <summary>
        /// 3500 is skipped, so casting 3500 gives no named member.
        /// </summary>
        HOT_KEY_FUNC_OPEN_REDIRECT_DIALOG = 3600,
        HOT_KEY_FUNC_CONFERENCE = 3700,
        HOT_KEY_FUNC_FORWARD_CALL = 3800,
        HOT_KEY_FUNC_INC_MICROPHONE_VOLUME = 3900,
        HOT_KEY_FUNC_DEC_MICROPHONE_VOLUME = 4000,
        HOT_KEY_FUNC_INC_SPEAKER_VOLUME = 4100,
        HOT_KEY_FUNC_DEC_SPEAKER_VOLUME = 4200,
        /// <summary>
        /// Redirect slots 1 to 3 continue the 100 step up to 4500.
        /// </summary>
        HOT_KEY_FUNC_REDIRECT_1 = 4300,
        HOT_KEY_FUNC_REDIRECT_2 = 4400,
        HOT_KEY_FUNC_REDIRECT_3 = 4500,
    }
}
