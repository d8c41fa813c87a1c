/*
 * Builds the options panel for one ScopeAction from seven child view models that all share the
 * same action and ActionsModel. When no model is passed, the model falls back to
 * ActionViewModelBase.ResolveModel. The panel listens to the remove child's Removed event, which
 * closes the options panel if this instance is the one shown. It also listens to the action's
 * PropertyChanged, from which only Name changes are forwarded as ChannelName. Dispose detaches
 * both handlers before disposing the children.
 */
using System;
using System.ComponentModel;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.ViewModels.Actions.ActionEvents;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of one action: on/off, delete, name, event and its options, callbacks,
    /// and the switch that allows external programs.
    /// </summary>
    public class ActionOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ActionOptionsPanelViewModel(ScopeAction action, ActionsModel model = null)
        {
            // A null action fails at once, before any child is built.
            Action = action ?? throw new ArgumentNullException(nameof(action));
            ActionsModel actions = model ?? ActionViewModelBase.ResolveModel();
            ActionEnabledViewModel = new ActionEnabledViewModel(action, actions);
            ActionRemoveViewModel = new ActionRemoveViewModel(action, actions);
            ActionNameViewModel = new ActionNameViewModel(action, actions);
            ActionEventsSelectionViewModel = new ActionEventsSelectionViewModel(action, actions);
            ActionEventOptionsViewModel = new ActionEventOptionsViewModel(action, actions);
            ActionCallbacksViewModel = new ActionCallbacksViewModel(action, actions);
            ActionAllowExternalCodeViewModel = new ActionAllowExternalCodeViewModel(action, actions);
            ActionRemoveViewModel.Removed += OnRemoved;
            Action.PropertyChanged += OnActionPropertyChanged;
        }

        public ScopeAction Action { get; }

        public ActionEnabledViewModel ActionEnabledViewModel { get; }

        public ActionRemoveViewModel ActionRemoveViewModel { get; }

        public ActionNameViewModel ActionNameViewModel { get; }

        public ActionEventsSelectionViewModel ActionEventsSelectionViewModel { get; }

        public ActionEventOptionsViewModel ActionEventOptionsViewModel { get; }

        public ActionCallbacksViewModel ActionCallbacksViewModel { get; }

        public ActionAllowExternalCodeViewModel ActionAllowExternalCodeViewModel { get; }

        /// <summary>The panel title beside the label: the action's name.</summary>
        public string ChannelName => Action.Name;

        private void OnRemoved(object sender, EventArgs e)
        {
            // Compared by reference so that removing the action never closes a different panel
            // that has since replaced this one.
            if (ReferenceEquals(OptionsPanelService.Instance.CurrentViewModel, this))
            {
                OptionsPanelService.Instance.Close();
            }
        }

        private void OnActionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignored once disposed; other action properties do not touch the title.
            if (!IsDisposed && e.PropertyName == nameof(ScopeAction.Name))
            {
                RaisePropertyChanged(nameof(ChannelName));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached first so that no event reaches this panel while its
                // children are being disposed.
                Action.PropertyChanged -= OnActionPropertyChanged;
                ActionRemoveViewModel.Removed -= OnRemoved;
                ActionEnabledViewModel.Dispose();
                ActionRemoveViewModel.Dispose();
                ActionNameViewModel.Dispose();
                ActionEventsSelectionViewModel.Dispose();
                ActionEventOptionsViewModel.Dispose();
                ActionCallbacksViewModel.Dispose();
                ActionAllowExternalCodeViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
