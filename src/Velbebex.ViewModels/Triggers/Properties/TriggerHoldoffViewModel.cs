/*
 * Groups the holdoff switch and the holdoff value on one TriggerSettings, so turning holdoff on
 * with the switch is what enables the value row. The section is visible for every effective type
 * except None. Disposing it disposes both children.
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
    /// The holdoff section: its off/on switch and its value.
    /// </summary>
    public class TriggerHoldoffViewModel : TriggerSettingsViewModelBase
    {
        public TriggerHoldoffViewModel(TriggerSettings settings = null) : base(settings)
        {
            // Both children get the base's Settings rather than the settings argument, which
            // defaults to null.
            HoldoffOffOn = new TriggerHoldoffOffOnViewModel(Settings);
            HoldoffValue = new TriggerHoldoffValueViewModel(Settings);
        }

        public TriggerHoldoffOffOnViewModel HoldoffOffOn { get; }

        public TriggerHoldoffValueViewModel HoldoffValue { get; }

        public bool IsVisible => Settings.EffectiveType != TriggerType.None;

        public bool IsEnabled => IsAvailable;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HoldoffOffOn.Dispose();
                HoldoffValue.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
