/*
 * Deletes the action from the actions model, then raises Removed so listeners can react once the
 * action is gone.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>Deletes an action.</summary>
    public class ActionRemoveViewModel : ActionViewModelBase
    {
        public ActionRemoveViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            Remove = new RelayCommand(() =>
            {
                Model.Remove(Action);
                // Raised after Model.Remove returns, so handlers see the action already gone from
                // the model.
                Removed?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Raised after the action is deleted (its options panel closes).</summary>
        public event EventHandler Removed;

        public ICommand Remove { get; }
    }
}
