/*
 * Shows the holdoff time as a stepped engineering value. TriggerTimeValueViewModelBase does the
 * stepping and display, and RawValue maps directly to Settings.Holdoff. The value can be edited
 * only while it is available and holdoff is switched on.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The holdoff time: triggers are ignored for this long after one fires.
    /// </summary>
    public class TriggerHoldoffValueViewModel : TriggerTimeValueViewModelBase
    {
        public TriggerHoldoffValueViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber HoldoffValue { get => Value; set => Value = value; }

        public bool IsEnabled => IsAvailable && Settings.HoldoffEnabled;

        public ICommand PreviousHoldoff => DecreaseCommand;

        public ICommand NextHoldoff => IncreaseCommand;

        protected override double RawValue { get => Settings.Holdoff; set => Settings.Holdoff = value; }
    }
}
