/*
 * Signature for handlers of app text clicks, receiving AppTextClickedEventArgs.
 */
namespace WinClient.Model.Events
{
    public delegate void AppTextClickedEventHandler(object sender, AppTextClickedEventArgs e);
}
