/*
 * Lists every ActionEventType as a selectable item and exposes the current event's name. One item
 * is made for each enum value, in the enum's value order, and all items share this view model's
 * action and model. CurrentEvent is the enum text of the action's event type, from which the view
 * builds its label and icon keys. Dispose disposes each item.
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
    /// <summary>The event of an action: the current one and the list to choose from.</summary>
    public class ActionEventsSelectionViewModel : ActionViewModelBase
    {
        public ActionEventsSelectionViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            // The list is fixed at construction, so enum values added later would need this view
            // model to be rebuilt before they show.
            foreach (ActionEventType eventType in Enum.GetValues(typeof(ActionEventType)))
            {
                // Model is passed rather than the parameter, so the items use the model chosen by
                // the base constructor.
                Events.Add(new ActionEventSelectionItemViewModel(action, eventType, Model));
            }
        }

        public ObservableCollection<ActionEventSelectionItemViewModel> Events { get; } = new ObservableCollection<ActionEventSelectionItemViewModel>();

        /// <summary>The chosen event's name (it builds the keys Actions.Event_{Name}_Label and its icon).</summary>
        public string CurrentEvent => Action.EventType.ToString();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ActionEventSelectionItemViewModel item in Events)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
