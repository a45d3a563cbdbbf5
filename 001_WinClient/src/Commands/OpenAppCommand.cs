/*
 * Brings the MainWindow passed as parameter to the front and then asks WPF to requery CanExecute.
 * It is always executable; a null parameter skips straight to the requery, and a non-MainWindow
 * parameter throws on the cast.
 */
using WinClient.Tools;
using System.Windows.Input;

namespace WinClient.Commands
{
    public class OpenAppCommand : CommandBase<OpenAppCommand>
    {
        public override void Execute(object? parameter)
        {
            if (parameter != null)
            {
                var mainWindow = (MainWindow)parameter;
                Utilities.BringToFront(mainWindow);
            }
            CommandManager.InvalidateRequerySuggested();
        }

        public override bool CanExecute(object? parameter)
        {
            return true;
        }
    }

}
