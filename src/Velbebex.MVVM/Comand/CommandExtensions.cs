using System.Windows.Input;

namespace Velbebex.MVVM.Comand
{
    /// <summary>Command helpers.</summary>
    public static class CommandExtensions
    {
        /// <summary>Runs the command when it can execute; returns whether it ran.</summary>
        public static bool TryExecute(this ICommand command, object parameter = null)
        {
            if (command == null || !command.CanExecute(parameter)) return false;
            command.Execute(parameter);
            return true;
        }
    }
}
