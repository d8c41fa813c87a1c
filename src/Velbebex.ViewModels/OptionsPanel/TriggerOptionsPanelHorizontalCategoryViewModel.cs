/*
 * Groups the horizontal trigger controls, pre-trigger, time delay and holdoff, into one section
 * over the base class's trigger settings. The section shows for every effective trigger type
 * except None and disposes the three children it created.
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
    /// The horizontal section: pre-trigger, delay and holdoff.
    /// </summary>
    public class TriggerOptionsPanelHorizontalCategoryViewModel : TriggerSettingsViewModelBase
    {
        public TriggerOptionsPanelHorizontalCategoryViewModel(TriggerSettings settings = null) : base(settings)
        {
            // All three children share Settings from the base, so an edit made through one is seen
            // by the others.
            TriggerPreTriggerVM = new TriggerPreTriggerViewModel(Settings);
            TriggerTimeDelayVM = new TriggerTimeDelayViewModel(Settings);
            TriggerHoldoffVM = new TriggerHoldoffViewModel(Settings);
        }

        public TriggerPreTriggerViewModel TriggerPreTriggerVM { get; }

        public TriggerTimeDelayViewModel TriggerTimeDelayVM { get; }

        public TriggerHoldoffViewModel TriggerHoldoffVM { get; }

        /// <summary>
        /// Unlike the source section, this one stays visible for Logic and Digital triggers; only
        /// None hides it.
        /// </summary>
        public bool IsVisible => Settings.EffectiveType != TriggerType.None;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TriggerPreTriggerVM.Dispose();
                TriggerTimeDelayVM.Dispose();
                TriggerHoldoffVM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
