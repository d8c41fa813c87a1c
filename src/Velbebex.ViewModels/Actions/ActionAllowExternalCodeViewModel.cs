/*
 * Binds an Off/On switch to the AllowExternalCode setting, which lives on the shared ActionsModel
 * and not on this action, and shows the switch only while the action has a run-external callback.
 * The two commands write that shared setting. The base class refreshes IsAllowed and IsDisallowed
 * when the model changes, and a subscription to the callback list refreshes IsVisible.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// Off/On switch that lets run-external callbacks start programs. Shown while the action has
    /// a run-external callback.
    /// </summary>
    public class ActionAllowExternalCodeViewModel : ActionViewModelBase
    {
        public ActionAllowExternalCodeViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            Allow = new RelayCommand(() => Model.AllowExternalCode = true);
            Disallow = new RelayCommand(() => Model.AllowExternalCode = false);
            Action.Callbacks.CollectionChanged += OnCallbacksChanged;
        }

        public ICommand Allow { get; }

        public ICommand Disallow { get; }

        public bool IsAllowed => Model.AllowExternalCode;

        public bool IsDisallowed => !Model.AllowExternalCode;

        public bool IsVisible => System.Linq.Enumerable.Any(Action.Callbacks, c => c.Type == ActionCallbackType.RunExternal);

        /// <summary>
        /// Only visibility depends on the callback list; the disposed check ignores events that
        /// arrive after disposal.
        /// </summary>
        private void OnCallbacksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Action.Callbacks.CollectionChanged -= OnCallbacksChanged;
            }
            base.Dispose(disposing);
        }
    }
}
