using System.Windows.Input;
using System.Windows.Markup;

namespace WinClient.Commands
{
    /// <summary>
    /// Base of the application commands; one shared instance per command type, also usable from
    /// XAML as a markup extension.
    /// </summary>
    public abstract class CommandBase<T> : MarkupExtension, ICommand where T : CommandBase<T>, new()
    {
        private static T s_instance;

        public static T Instance => s_instance ??= new T();

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        public abstract bool CanExecute(object? parameter);

        public abstract void Execute(object? parameter);
    }
}
