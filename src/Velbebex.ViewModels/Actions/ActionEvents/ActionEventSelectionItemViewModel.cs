/*
 * Offers one event type as a choice for the action; the command switches the action to that type.
 * Switching also empties the action's event sources, since those names belong to the former type's
 * picker. Choosing the type already set changes nothing and keeps the sources.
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
    /// <summary>One event an action can run on; selecting it sets the action's event.</summary>
    public class ActionEventSelectionItemViewModel : ActionViewModelBase
    {
        public ActionEventSelectionItemViewModel(ScopeAction action, ActionEventType eventType, ActionsModel model = null) : base(action, model)
        {
            EventType = eventType;
            SelectEventTypeCommand = new RelayCommand(() =>
            {
                // Skipped when the type is already set, so picking it again doesn't wipe the
                // chosen source.
                if (Action.EventType != EventType)
                {
                    Action.EventType = EventType;
                    Action.EventSources.Clear();
                }
            });
        }

        public ActionEventType EventType { get; }

        /// <summary>
        /// Read from the action on each access, with no stored flag.
        /// </summary>
        public bool IsSelected => Action.EventType == EventType;

        public ICommand SelectEventTypeCommand { get; }
    }
}
