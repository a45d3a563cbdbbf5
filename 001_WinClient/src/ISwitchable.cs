namespace WinClient
{
    /// <summary>
    /// Implemented by view models or pages that take state when switched in.
    /// </summary>
    public interface ISwitchable
    {
        /// <summary>
        /// Notifies a view model or page that it is being used.
        /// </summary>
        /// <param name="state">Optional state object.</param>
        void UtilizeState(object state);
    }
}
