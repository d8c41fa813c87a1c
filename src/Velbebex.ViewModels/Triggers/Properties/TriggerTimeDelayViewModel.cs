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
    /// The delay section: its off/on switch and its value.
    /// </summary>
    public class TriggerTimeDelayViewModel : TriggerSettingsViewModelBase
    {
        public TriggerTimeDelayViewModel(TriggerSettings settings = null) : base(settings)
        {
            DelayOffOn = new TriggerTimeDelayOffOnViewModel(Settings);
            DelayValue = new TriggerTimeDelayValueViewModel(Settings);
        }

        public TriggerTimeDelayOffOnViewModel DelayOffOn { get; }

        public TriggerTimeDelayValueViewModel DelayValue { get; }

        public bool IsVisible => Settings.EffectiveType != TriggerType.None;

        public bool IsEnabled => IsAvailable;

        /// <summary>Shows the context help button; the delay has no help page of its own.</summary>
        public bool IsProgressive => false;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DelayOffOn.Dispose();
                DelayValue.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
