namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// The hotkey actions that switch a call redirection profile.
    /// </summary>
    public static class KeyEventName
    {
        public const HotKeyActionType ToggleCallDivertConstant = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_1;
        public const HotKeyActionType ToggleCallDivertOfflineConstant = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_2;
        public const HotKeyActionType ToggleCallDivertBusyConstant = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_3;
    }
}
