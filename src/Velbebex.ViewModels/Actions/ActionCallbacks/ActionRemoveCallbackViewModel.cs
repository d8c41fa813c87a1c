/*
 * Wraps one callback with a command that takes it off its action's callback list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems;

namespace Velbebex.ViewModels.Actions.ActionCallbacks
{
    /// <summary>Removes one callback from its action.</summary>
    public class ActionRemoveCallbackViewModel : ActionViewModelBase
    {
        public ActionRemoveCallbackViewModel(ScopeAction action, ActionCallback callback, ActionsModel model = null) : base(action, model)
        {
            Callback = callback;
            // Removal edits the action's callback list directly, so anything subscribed to that
            // list's changes, such as ActionCallbacksViewModel, updates from the change itself
            // rather than from this view model.
            RemoveCallback = new RelayCommand(() => Action.Callbacks.Remove(Callback));
        }

        public ActionCallback Callback { get; }

        public ICommand RemoveCallback { get; }
    }
}
