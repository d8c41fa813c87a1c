/*
 * Shows the option editor that fits the action's current event type: a mask picker for mask-fail
 * events, a measurement picker for measurement-limit events, and nothing for the others.
 * SyncOptions runs at construction and on every model change, but it rebuilds only when the event
 * type differs from the one last shown, so unrelated changes keep the editor and its state. When
 * it does rebuild, the old editors are disposed before the list is cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Actions.ActionEvents.Options.Masks;
using Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit;

namespace Velbebex.ViewModels.Actions.ActionEvents
{
    /// <summary>
    /// The options of the action's event: which mask (mask event) or which measurement
    /// (measurement-limit event) runs it.
    /// </summary>
    public class ActionEventOptionsViewModel : ActionViewModelBase
    {
        /// <summary>
        /// It starts as null, so the first SyncOptions always builds, because null never equals an
        /// event type value.
        /// </summary>
        private ActionEventType? _shown;

        public ActionEventOptionsViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            SyncOptions();
        }

        public ObservableCollection<ViewModelBase> EventOptions { get; } = new ObservableCollection<ViewModelBase>();

        /// <summary>
        /// Called for any model property, so the type check in SyncOptions keeps a rebuild from
        /// happening when the event type is unchanged.
        /// </summary>
        protected override void OnModelChanged(string propertyName)
        {
            SyncOptions();
        }

        private void SyncOptions()
        {
            if (_shown == Action.EventType)
            {
                return;
            }
            _shown = Action.EventType;
            // The editors are disposed from a copy of the list, before Clear, so that each one
            // drops its subscriptions.
            foreach (ViewModelBase option in EventOptions.ToList())
            {
                option.Dispose();
            }
            EventOptions.Clear();
            // Any other event type leaves the list empty.
            if (Action.EventType == ActionEventType.MaskFail)
            {
                EventOptions.Add(new MaskEventSourcesViewModel(Action));
            }
            else if (Action.EventType == ActionEventType.MeasurementLimit)
            {
                EventOptions.Add(new MeasurementLimitEventSourcesViewModel(Action));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ViewModelBase option in EventOptions)
                {
                    option.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
