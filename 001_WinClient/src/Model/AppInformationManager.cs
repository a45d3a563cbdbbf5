/*
 * Keeps the observable list of on-screen notices (info, warning, error, execution) that the UI
 * binds to. Add, Update, RemoveAll and both Remove overloads apply their changes through
 * Application.Current.Dispatcher.Invoke, so callers on worker threads reach the UI thread that
 * owns the collection. A one-second DispatcherTimer, started in the constructor, drops Auto
 * notices once they are old enough. Infinite notices survive Remove unless force is passed, while
 * Manual ones go only when asked.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace WinClient.Model
{
    public class AppInformationManager
    {
        public enum AppInformationType { Info, Warning, Error, Execution }
        public enum AppInformationDestructMode { Manual, Auto, Infinite }

        private ApplicationBase _applicationBase;
        /// <summary>
        /// Age in seconds after which an Auto notice is dropped; the check is strictly greater and
        /// runs once a second, so a notice created at t=0.5 s is removed at the first tick after
        /// t=7.5 s.
        /// </summary>
        private const int _selfDestructingTime = 7; //sec        
        private ObservableCollection<IAppInformation> _appInformations;

        public ObservableCollection<IAppInformation> AppInformations
        {
            get
            {
                return _appInformations;
            }
            set
            {
                _appInformations = value;
            }
        }

        public AppInformationManager(ApplicationBase applicationBase)
        {
            _applicationBase = applicationBase;
            _appInformations = new ObservableCollection<IAppInformation>();
            // The timer ticks on the dispatcher of the thread that builds the manager; nothing
            // here stops it, so it runs for the manager's lifetime.
            var updateTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            updateTimer.Tick += new EventHandler(timer_Tick);
            updateTimer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Expired items are collected first and removed afterwards, because removing from an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            var toRemove = new List<IAppInformation>();
            foreach (var i in _appInformations)
            {
                if (i.DestructMode == AppInformationDestructMode.Auto
                    && DateTime.Now - i.CreationTime > TimeSpan.FromSeconds(_selfDestructingTime))
                {
                    toRemove.Add(i);
                }
            }

            foreach (var t in toRemove)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _appInformations.Remove(t); }));
            }
        }

        public void Add(string id, string text, AppInformationType type, List<AppInformationButton> buttons = null, bool unique = false, bool undeletable = false, AppInformationDestructMode destructMode = AppInformationDestructMode.Manual)
        {            
            Application.Current.Dispatcher.Invoke(new Action(() => {                
                // With unique set, a notice with the same id is not duplicated: only its
                // CreationTime is reset, which restarts an Auto countdown, and its text, type and
                // buttons stay as they were.
                if (unique)
                {
                    foreach (var i in _appInformations)
                    {
                        if (i.Id == id)
                        {                            
                            i.CreationTime = DateTime.Now;
                            return;
                        }
                    }
                }

                // AppInformationBase iterates the button list in its constructor, so null is
                // replaced by an empty list.
                if (buttons == null)
                {
                    buttons = new List<AppInformationButton>();
                }

                if (type == AppInformationType.Info)
                {
                    _appInformations.Add(new AppInfo(id, text, buttons, destructMode, undeletable));
                }
                else if (type == AppInformationType.Warning)
                {
                    _appInformations.Add(new AppWarning(id, text, buttons, destructMode, undeletable));
                }
                else if (type == AppInformationType.Error)
                {
                    _appInformations.Add(new AppError(id, text, buttons, destructMode, undeletable));
                }
                else if (type == AppInformationType.Execution)
                {
                    _appInformations.Add(new AppExecution(id, text, buttons, destructMode, undeletable));
                }
            }));
        }

        public void RemoveAll()
        {            
            Application.Current.Dispatcher.Invoke(new Action(() => { _appInformations.Clear(); }));
        }

        public void Remove(IAppInformation appInformation, bool force = false)
        {
            // Infinite notices stay unless force is true; Manual and Auto ones are removed at
            // once, and a notice not in the list is simply not found.
            if (force || appInformation.DestructMode != AppInformationDestructMode.Infinite)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _appInformations.Remove(appInformation); }));                
            }
        }

        public void Remove(string id, bool force = false)
        {            
            // Every notice with this id is removed, not just the first; those in Infinite mode are
            // skipped unless force is true.
            var toRemove = new List<IAppInformation>();
            foreach (var i in _appInformations)
            {
                if (i.DestructMode == AppInformationDestructMode.Infinite && force == false)
                {
                    continue;
                }

                if (i.Id == id)
                {
                    toRemove.Add(i);
                }
            }
            foreach (var t in toRemove)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { _appInformations.Remove(t); }));
            }
        }

        public void Update(string id, string text)
        {            
            Application.Current.Dispatcher.Invoke(new Action(() => {
                foreach (var i in _appInformations)
                {
                    if (i.Id == id)
                    {
                        // Only the first notice with this id changes; the Text setter raises
                        // PropertyChanged so the bound view shows the new text, and an unknown id
                        // changes nothing.
                        i.Text = text;
                        return;
                    }
                }
            }));
        }

        public bool Exists(string id)
        {
            // Reads the list directly rather than through the dispatcher.
            return _appInformations.Any(appInfo => appInfo.Id == id);
        }
    }
}
