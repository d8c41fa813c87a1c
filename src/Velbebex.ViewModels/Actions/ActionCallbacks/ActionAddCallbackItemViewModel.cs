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
    /// <summary>A button that adds a callback of one type at the end of the action's list.</summary>
    public class ActionAddCallbackItemViewModel : ActionViewModelBase
    {
        public ActionAddCallbackItemViewModel(ScopeAction action, ActionCallbackType type, ActionsModel model = null) : base(action, model)
        {
            Type = type;
            AddCallback = new RelayCommand(() => Action.AddCallback(Type));
        }

        public ActionCallbackType Type { get; }

        /// <summary>Names the callback type in resource and image ids, e.g. "Save".</summary>
        public string CallbackId => Type.ToString();

        public ICommand AddCallback { get; }
    }
}
