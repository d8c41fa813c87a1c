using System.ComponentModel;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// Base of the view models of one action: the action and the shared <see cref="ActionsModel"/>;
    /// properties are raised again when either changes.
    /// </summary>
    public abstract class ActionViewModelBase : ViewModelBase
    {
        protected ActionViewModelBase(ScopeAction action, ActionsModel model)
        {
            Action = action;
            Model = model ?? ResolveModel();
            Model.PropertyChanged += OnChanged;
            if (Action != null)
            {
                Action.PropertyChanged += OnChanged;
            }
        }

        public ScopeAction Action { get; }

        protected ActionsModel Model { get; }

        /// <summary>The shared actions model from the container, or a new one when none is registered.</summary>
        public static ActionsModel ResolveModel()
        {
            return VelbebexIoC.Default.IsRegistered<ActionsModel>() ? VelbebexIoC.Default.Resolve<ActionsModel>() : new ActionsModel();
        }

        protected virtual void OnModelChanged(string propertyName)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.PropertyChanged -= OnChanged;
                if (Action != null)
                {
                    Action.PropertyChanged -= OnChanged;
                }
            }
            base.Dispose(disposing);
        }

        private void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                OnModelChanged(e.PropertyName);
            }
        }
    }
}
