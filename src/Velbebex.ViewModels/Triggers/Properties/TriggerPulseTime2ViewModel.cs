using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Time 2 of the time qualifier, used by the in-range and out-of-range conditions.
    /// </summary>
    public class TriggerPulseTime2ViewModel : TriggerTimeValueViewModelBase
    {
        public TriggerPulseTime2ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber PulseTime { get => Value; set => Value = value; }

        public bool IsEnabled => IsAvailable && Settings.HasTimeQualifier
            && (Settings.Condition == TriggerCondition.InRange || Settings.Condition == TriggerCondition.OutOfRange);

        /// <summary>Shown for the time-qualified types whose condition uses a second time (in range, out of range).</summary>
        public bool IsVisible => Settings.HasTimeQualifier
            && (Settings.Condition == TriggerCondition.InRange || Settings.Condition == TriggerCondition.OutOfRange);

        public ICommand PreviousPulseTime => DecreaseCommand;

        public ICommand NextPulseTime => IncreaseCommand;

        protected override double RawValue { get => Settings.PulseTime2; set => Settings.PulseTime2 = value; }
    }
}
