/*
 * Signature for handlers of app button clicks, receiving AppButtonClickedEventArgs.
 */
namespace WinClient.Model.Events
{
    public delegate void AppButtonClickedEventHandler(object sender, AppButtonClickedEventArgs e);
}
