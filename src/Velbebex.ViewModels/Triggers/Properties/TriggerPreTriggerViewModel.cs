using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Pre-trigger: the share of the buffer, in percent, that lies before the trigger point.
    /// </summary>
    public class TriggerPreTriggerViewModel : TriggerValueViewModelBase
    {
        public TriggerPreTriggerViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber PreTrigger { get => Value; set => Value = value; }

        /// <summary>Shown whenever a trigger is set (the mode is not None).</summary>
        public bool IsVisible => Settings.EffectiveType != TriggerType.None;

        public ICommand PreviousPreTrigger => DecreaseCommand;

        public ICommand NextPreTrigger => IncreaseCommand;

        protected override double RawValue { get => Settings.PreTrigger; set => Settings.PreTrigger = value; }

        protected override double Minimum => 0;

        protected override double Maximum => 100;

        protected override double StepSize => 5;

        protected override string Unit => "%";
    }
}
