using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Time 1 of the time qualifier (pulse width, interval or dropout time).
    /// </summary>
    public class TriggerPulseTime1ViewModel : TriggerTimeValueViewModelBase
    {
        public TriggerPulseTime1ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber PulseTime { get => Value; set => Value = value; }

        public override bool IsAvailable => base.IsAvailable && Settings.HasTimeQualifier;

        /// <summary>True when the condition uses a second time (in range / out of range).</summary>
        public bool IsTwoAvailable => Settings.Condition == TriggerCondition.InRange || Settings.Condition == TriggerCondition.OutOfRange;

        /// <summary>Shown for the trigger types with a time qualifier.</summary>
        public bool IsVisible => Settings.HasTimeQualifier;

        public ICommand PreviousPulseTime => DecreaseCommand;

        public ICommand NextPulseTime => IncreaseCommand;

        protected override double RawValue { get => Settings.PulseTime1; set => Settings.PulseTime1 = value; }
    }
}
