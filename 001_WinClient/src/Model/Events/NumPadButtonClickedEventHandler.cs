/*
 * Signature for handlers of number pad button clicks, receiving NumPadButtonClickedEventArgs.
 */
namespace WinClient.Model.Events
{
    public delegate void NumPadButtonClickedEventHandler(object sender, NumPadButtonClickedEventArgs e);
}
