/*
 * Holds the shared state of every notice kept by AppInformationManager: id, text, buttons,
 * creation time, destruct mode and undeletable flag. Setting Text raises PropertyChanged so bound
 * views refresh, and the manager's timer measures the age of Auto notices from CreationTime.
 */
using System.ComponentModel;

namespace WinClient.Model
{
    public class AppInformationBase : IAppInformation, INotifyPropertyChanged
    {
        private string _text;

        public string Id { get; set; }

        public string Text
        {
            get
            {                
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool Undeletable { get; set; }

        public List<AppInformationButton> Buttons { get; set; }

        public DateTime CreationTime { get; set; }

        public AppInformationManager.AppInformationDestructMode DestructMode { get; set; }

        public AppInformationBase(string id, string text, List<AppInformationButton> buttons, AppInformationManager.AppInformationDestructMode destructMode, bool undeletable)
        {
            // Each button gets a back-reference to this notice so a click handler can tell which
            // notice it belongs to; buttons must not be null, which the manager ensures.
            foreach (var b in buttons)
            {
                b.AppInformation = this;
            }
            Id = id;
            Text = text;
            Buttons = buttons;
            CreationTime = DateTime.Now;
            DestructMode = destructMode;
            Undeletable = undeletable;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }        
    }
}
