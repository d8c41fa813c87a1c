/*
 * Builds one edge-choice row per digital pin, all on the same TriggerSettings, and disposes the
 * rows along with itself. The row count is read from DigitalPinCount once, in the constructor. A
 * later change in the pin count does not rebuild the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// The edge choices, one row per digital pin.
    /// </summary>
    public class DigitalTriggerToggleViewModel : TriggerSettingsViewModelBase
    {
        public DigitalTriggerToggleViewModel(TriggerSettings settings = null) : base(settings)
        {
            // Pins are numbered from 0, so a count of 8 gives rows D0 to D7.
            for (int i = 0; i < Settings.DigitalPinCount; i++)
            {
                DigitalTriggerToggleItems.Add(new DigitalTriggerToggleItemViewModel(Settings, i));
            }
        }

        public ObservableCollection<DigitalTriggerToggleItemViewModel> DigitalTriggerToggleItems { get; } = new ObservableCollection<DigitalTriggerToggleItemViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The rows are created in this class, so this class disposes them.
                foreach (DigitalTriggerToggleItemViewModel item in DigitalTriggerToggleItems)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
