/*
 * Builds one item view model per digital pin of the trigger settings, giving each the settings and
 * its pin index, and disposes them all along with itself. The list is filled only in the
 * constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// The digital pattern: one entry cell per pin.
    /// </summary>
    public class DigitalTriggerEntryViewModel : TriggerSettingsViewModelBase
    {
        public DigitalTriggerEntryViewModel(TriggerSettings settings = null) : base(settings)
        {
            // With a pin count of zero the collection stays empty; with 16 pins the items take
            // indexes 0 to 15.
            for (int i = 0; i < Settings.DigitalPinCount; i++)
            {
                DigitalTriggerEntryItems.Add(new DigitalTriggerEntryItemViewModel(Settings, i));
            }
        }

        public ObservableCollection<DigitalTriggerEntryItemViewModel> DigitalTriggerEntryItems { get; } = new ObservableCollection<DigitalTriggerEntryItemViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (DigitalTriggerEntryItemViewModel item in DigitalTriggerEntryItems)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
