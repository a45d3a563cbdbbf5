namespace WinClient.View
{
    /// <summary>
    /// Represents the method that will handle the event for OK event.
    /// </summary>
    public delegate void SpeedialEditOkEventHandler(object sender, SpeedialEditOkEventArgs e);
}
