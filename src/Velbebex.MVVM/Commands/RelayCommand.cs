/*
 * Wraps delegates as an ICommand; the typed form converts the parameter before calling them.
 */
using System;
using System.Windows.Input;

namespace Velbebex.MVVM.Commands
{
    /// <summary>A command that runs a delegate, with an optional guard.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? null : new Func<object, bool>(_ => canExecute()))
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Only RaiseCanExecuteChanged raises this event; a change in the guard's inputs does not
        /// raise it.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            // Execute checks the guard itself, so a call made while the guard is false does
            // nothing.
            if (CanExecute(parameter)) _execute(parameter);
        }

        /// <summary>Tells bound widgets to read <see cref="CanExecute"/> again.</summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A command whose parameter is typed.</summary>
    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(p => execute(p is T t ? t : default), canExecute == null ? null : new Func<object, bool>(p => canExecute(p is T t ? t : default)))
        {
        }
    }
}
