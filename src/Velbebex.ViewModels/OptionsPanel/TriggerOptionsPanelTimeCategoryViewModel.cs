/*
 * Groups the time qualifier controls, the condition and the two pulse times, into one section over
 * the base class's trigger settings. Visibility comes straight from the settings' HasTimeQualifier
 * flag, and the section disposes the three children it created.
 */
using System;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The time qualifier section: condition, time 1 and time 2.
    /// </summary>
    public class TriggerOptionsPanelTimeCategoryViewModel : TriggerSettingsViewModelBase
    {
        public TriggerOptionsPanelTimeCategoryViewModel(TriggerSettings settings = null) : base(settings)
        {
            TriggerConditionVM = new TriggerConditionViewModel(Settings);
            TriggerPulseTime1VM = new TriggerPulseTime1ViewModel(Settings);
            TriggerPulseTime2VM = new TriggerPulseTime2ViewModel(Settings);
        }

        public TriggerConditionViewModel TriggerConditionVM { get; }

        public TriggerPulseTime1ViewModel TriggerPulseTime1VM { get; }

        public TriggerPulseTime2ViewModel TriggerPulseTime2VM { get; }

        /// <summary>
        /// Reads HasTimeQualifier on each access; nothing in this class raises a change
        /// notification for it.
        /// </summary>
        public bool IsVisible => Settings.HasTimeQualifier;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TriggerConditionVM.Dispose();
                TriggerPulseTime1VM.Dispose();
                TriggerPulseTime2VM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
