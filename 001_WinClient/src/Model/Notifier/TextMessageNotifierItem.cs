/*
 * Notifier item for text messages. It keeps an unread count and raises change notifications for
 * the count and for the flag derived from it, so bound views update both together.
 */
using System.ComponentModel;

namespace WinClient.Model.Notifier
{
    public class TextMessageNotifierItem : NotifierItem, INotifyPropertyChanged
    {
        public static readonly string GroupSortId = "K";
        private int _unreadMessageCount;

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string? propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool MoreUnreadMessagesAvailable
        {
            // An UnreadMessageCount of 0 gives false, and 1 or more gives true.
            get { return UnreadMessageCount >= 1; }
        }

        public int UnreadMessageCount
        {
            get { return _unreadMessageCount; }
            set
            {
                // Both notifications fire on every set, even when the value is unchanged, because
                // the flag is computed from the count.
                _unreadMessageCount = value;
                OnPropertyChanged(nameof(UnreadMessageCount));
                OnPropertyChanged(nameof(MoreUnreadMessagesAvailable));
            }
        }
    }
}
