/*
 * Keeps an observable list of trigger type tiles matching the settings' AvailableTypes, and
 * exposes the current type along with a picture key built from type and direction. The list is
 * built in the constructor and resynchronised only when the settings report an IsDemo change. Each
 * rebuild disposes the old tiles, and Dispose disposes whatever tiles remain.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// The trigger type section: the current type with its picture, and the list of types offered.
    /// </summary>
    public class TriggerTypeOptionViewModel : TriggerSettingsViewModelBase
    {
        public TriggerTypeOptionViewModel(TriggerSettings settings = null) : base(settings)
        {
            SyncChoices();
        }

        public ObservableCollection<TriggerTypeSelectionItemViewModel> Choices { get; } = new ObservableCollection<TriggerTypeSelectionItemViewModel>();

        public TriggerType CurrentTrigger => Settings.Type;

        /// <summary>Type and direction, e.g. "SimpleEdge_Rising", naming the current picture.</summary>
        public string CurrentTriggerAndDirection => TriggerSettings.DirectionsFor(Settings.Type).Count > 0
            ? Settings.Type + "_" + Settings.Direction
            : Settings.Type.ToString();

        /// <summary>On the demo device, says so when some types are not offered.</summary>
        public bool IsDemoLabelVisible => Settings.IsDemo && Settings.AvailableTypes.Count < TriggerSettings.AllTypes.Count;

        protected override void OnSettingsChanged(string propertyName)
        {
            // IsDemo is the only property that leads to a resync; the base handler is still called
            // for every property name, including IsDemo.
            if (propertyName == nameof(TriggerSettings.IsDemo))
            {
                SyncChoices();
            }
            base.OnSettingsChanged(propertyName);
        }

        private void SyncChoices()
        {
            TriggerType[] wanted = Settings.AvailableTypes.ToArray();
            // If the tiles already list the same types in the same order, nothing is rebuilt, so
            // the existing tile objects stay in place.
            if (Choices.Select(c => c.TriggerType).SequenceEqual(wanted))
            {
                return;
            }
            // The collection is the only holder of the tiles shown here, so each one is disposed
            // before the list is cleared.
            foreach (TriggerTypeSelectionItemViewModel item in Choices)
            {
                item.Dispose();
            }
            Choices.Clear();
            foreach (TriggerType type in wanted)
            {
                // Logic and Digital tiles are created with the beta flag set; every other type
                // gets false.
                Choices.Add(new TriggerTypeSelectionItemViewModel(Settings, type, type == TriggerType.Logic || type == TriggerType.Digital));
            }
        }

        /// <summary>
        /// Tiles still in Choices are disposed only when disposing is true, and the base is
        /// disposed afterwards in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (TriggerTypeSelectionItemViewModel item in Choices)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
