/*
 * Closes the MainWindow passed as the command parameter through CloseIgnoreMinimizeToTray, then
 * has WPF re-query CanExecute for all commands.
 */
using System.Windows.Input;

namespace WinClient.Commands
{
    public class CloseAppCommand : CommandBase<CloseAppCommand>
    {
        public override void Execute(object parameter)
        {
            // A non-null parameter must be a MainWindow, because the cast throws for any other
            // type.
            if (parameter != null)
            {
                ((MainWindow)parameter).CloseIgnoreMinimizeToTray();
            }

            CommandManager.InvalidateRequerySuggested();
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
