/*
 * Signature for handlers of media player events, receiving AllInOneMediaPlayerEventArgs.
 */
namespace WinClient.UserControls
{
    public delegate void AllInOneMediaPlayerEventHandler(object sender, AllInOneMediaPlayerEventArgs e);
}
