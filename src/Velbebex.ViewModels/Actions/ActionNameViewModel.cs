using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// The name of an action. A blank, too long or duplicate name is refused: it shows as invalid
    /// and the action keeps its name.
    /// </summary>
    public class ActionNameViewModel : ActionViewModelBase
    {
        private string _name;

        public ActionNameViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            _name = action.Name;
        }

        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    Model.TryRename(Action, value);
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public bool IsValid => Model.IsValidName(_name, Action);

        protected override void OnModelChanged(string propertyName)
        {
            RaisePropertyChanged(nameof(IsValid));
        }
    }
}
