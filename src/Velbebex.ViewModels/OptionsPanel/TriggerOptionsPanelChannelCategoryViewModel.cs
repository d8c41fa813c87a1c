/*
 * Groups the trigger source controls into one section: analog source, pulse source, direction, the
 * two thresholds and hysteresis. Each child view model edits the same trigger settings object that
 * the base class holds. The section decides whether it shows from the effective trigger type, and
 * it disposes every child it created.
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
    /// The trigger source section: source, thresholds, hysteresis and direction.
    /// </summary>
    public class TriggerOptionsPanelChannelCategoryViewModel : TriggerSettingsViewModelBase
    {
        /// <summary>
        /// The children are given Settings, the instance the base holds, rather than the raw
        /// parameter, so a null argument still leaves all six editing the one object the base
        /// settled on.
        /// </summary>
        public TriggerOptionsPanelChannelCategoryViewModel(TriggerSettings settings = null) : base(settings)
        {
            TriggerAnalogSourceVM = new TriggerAnalogSourceViewModel(Settings);
            TriggerPulseSourceVM = new TriggerPulseSourceViewModel(Settings);
            TriggerDirectionVM = new TriggerDirectionViewModel(Settings);
            TriggerThreshold1VM = new TriggerThreshold1ViewModel(Settings);
            TriggerThreshold2VM = new TriggerThreshold2ViewModel(Settings);
            TriggerHysteresisVM = new TriggerHysteresisViewModel(Settings);
        }

        public TriggerAnalogSourceViewModel TriggerAnalogSourceVM { get; }

        public TriggerPulseSourceViewModel TriggerPulseSourceVM { get; }

        public TriggerDirectionViewModel TriggerDirectionVM { get; }

        public TriggerThreshold1ViewModel TriggerThreshold1VM { get; }

        public TriggerThreshold2ViewModel TriggerThreshold2VM { get; }

        public TriggerHysteresisViewModel TriggerHysteresisVM { get; }

        /// <summary>Hidden for None, logic and digital triggers, which have their own sections.</summary>
        public bool IsVisible => Settings.EffectiveType != TriggerType.None && Settings.EffectiveType != TriggerType.Logic
            && Settings.EffectiveType != TriggerType.Digital;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child is created here and owned by this section, so the section disposes
                // all of them.
                TriggerAnalogSourceVM.Dispose();
                TriggerPulseSourceVM.Dispose();
                TriggerDirectionVM.Dispose();
                TriggerThreshold1VM.Dispose();
                TriggerThreshold2VM.Dispose();
                TriggerHysteresisVM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
