/*
 * Edits the trigger direction from a choice list that depends on the trigger type. The list is
 * refilled from TriggerSettings.DirectionsFor on every settings change. The current direction is
 * converted to and from its ReactiveTriggerThresholdDirection name. When a type has no directions,
 * the list is empty and the control is both unavailable and hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Direction choice; the list follows the trigger type (edges, window changes, runts).
    /// </summary>
    public class TriggerDirectionViewModel : TriggerSettingsViewModelBase
    {
        public TriggerDirectionViewModel(TriggerSettings settings = null) : base(settings)
        {
            SyncChoices();
        }

        public ObservableCollection<string> AvailableDirectionCollection { get; } = new ObservableCollection<string>();

        public string CurrentDirection
        {
            get => Settings.Direction.ToString();
            set
            {
                // Names that are not members of the enum are ignored. Any member name is written,
                // even one missing from the current list.
                if (Enum.TryParse(value, out ReactiveTriggerThresholdDirection direction))
                {
                    Settings.Direction = direction;
                }
            }
        }

        public TriggerType CurrentTriggerType => Settings.EffectiveType;

        public override bool IsAvailable => base.IsAvailable && AvailableDirectionCollection.Count > 0;

        protected override void OnSettingsChanged(string propertyName)
        {
            // The list is refilled before the base handler runs, so the Count checks in
            // IsAvailable and IsVisible already see the new type's choices.
            SyncChoices();
            base.OnSettingsChanged(propertyName);
        }

        private void SyncChoices()
        {
            // The choices come from the static DirectionsFor for Settings.Type.
            ChoiceListHelper.Sync(AvailableDirectionCollection, TriggerSettings.DirectionsFor(Settings.Type).Select(d => d.ToString()));
        }

        public bool IsVisible => AvailableDirectionCollection.Count > 0;
    }
}
