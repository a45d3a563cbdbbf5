using System.Windows;
using System.Windows.Input;

namespace WinClient.Tools
{
    /// <summary>
    /// Shows the wait cursor over the whole application until disposed, then restores the
    /// cursor that was set before.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor _previousCursor;

        public WaitCursor()
        {
            _previousCursor = Application.Current?.Dispatcher.Invoke(() =>
            {
                var previous = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                return previous;
            });
        }

        public void Dispose()
        {
            Application.Current?.Dispatcher.Invoke(() => Mouse.OverrideCursor = _previousCursor);
        }
    }
}
