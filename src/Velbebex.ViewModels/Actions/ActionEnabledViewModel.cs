using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>Off/On switch of an action: an off action does not run.</summary>
    public class ActionEnabledViewModel : ActionViewModelBase
    {
        public ActionEnabledViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            Enable = new RelayCommand(() => Action.IsEnabled = true);
            Disable = new RelayCommand(() => Action.IsEnabled = false);
        }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        public bool IsEnabled => Action.IsEnabled;

        public bool IsDisabled => !Action.IsEnabled;

        /// <summary>Actions can be switched while actions as a whole are on.</summary>
        public bool IsAvailable => Model.IsEnabled;
    }
}
