/*
 * Wraps one operation on the AWG editor model as a button command, with an optional rule for when
 * it may run. The run and canRun delegates get the model the command was built with. When a canRun
 * rule is given, each Model.Changed raises CanExecuteChanged, so the button's enabled state
 * follows the model; without one, the command is always enabled and changes don't matter. Dispose
 * removes the subscription.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>A button of the AWG editor that runs one operation on the editor model.</summary>
    public abstract class AwgCommandViewModelBase : ViewModelBase
    {
        private readonly RelayCommand _command;
        private readonly Func<bool> _canExecute;

        protected AwgCommandViewModelBase(AwgEditorModel model, Action<AwgEditorModel> run, Func<AwgEditorModel, bool> canRun = null)
        {
            Model = model;
            // The rule is wrapped so RelayCommand gets a parameterless check bound to this model.
            _canExecute = canRun == null ? (Func<bool>)null : () => canRun(model);
            _command = _canExecute == null ? new RelayCommand(() => run(model)) : new RelayCommand(() => run(model), _canExecute);
            Model.Changed += OnChanged;
        }

        protected AwgEditorModel Model { get; }

        protected ICommand Command => _command;

        /// <summary>
        /// Nothing is raised when there's no rule, since the enabled state can't change.
        /// </summary>
        private void OnChanged(object sender, EventArgs e)
        {
            if (_canExecute != null) _command.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
