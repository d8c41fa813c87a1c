/*
 * Groups the digital trigger's pattern-entry and edge-toggle view models on one TriggerSettings
 * and reports whether the section applies. Both children use the same Settings instance, so an
 * edit in either part acts on the same object. Disposing this section disposes both children.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// The digital trigger section: pattern cells and edge choices, shown for the digital type.
    /// </summary>
    public class DigitalTriggerViewModel : TriggerSettingsViewModelBase
    {
        public DigitalTriggerViewModel(TriggerSettings settings = null) : base(settings)
        {
            // The children get the base's Settings rather than the settings argument, which
            // defaults to null.
            DigitalTriggerEntryViewModel = new DigitalTriggerEntryViewModel(Settings);
            DigitalTriggerToggleViewModel = new DigitalTriggerToggleViewModel(Settings);
        }

        public DigitalTriggerEntryViewModel DigitalTriggerEntryViewModel { get; }

        public DigitalTriggerToggleViewModel DigitalTriggerToggleViewModel { get; }

        /// <summary>
        /// Visible only while EffectiveType is Digital.
        /// </summary>
        public bool IsVisible => Settings.EffectiveType == TriggerType.Digital;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DigitalTriggerEntryViewModel.Dispose();
                DigitalTriggerToggleViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
