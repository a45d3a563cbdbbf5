/*
 * Identifies which main navigation button is active; Nix is value 0, the default.
 */
namespace WinClient.UserControls
{
    public enum ActiveButtonType
    {
        Nix,
        Contacts,
        Verlauf,
        Phone,
        Einstellungen,
        Chat,
        CallHistory,
        CallCenter,
    }
}
