using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Hysteresis band that re-arms an edge: the signal must pass this far back over the threshold.
    /// </summary>
    public class TriggerHysteresisViewModel : TriggerValueViewModelBase
    {
        public TriggerHysteresisViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Hysteresis { get => Value; set => Value = value; }

        /// <summary>The simple edge uses a fixed hysteresis; the advanced types let it be set.</summary>
        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType != TriggerType.SimpleEdge
            && Settings.EffectiveType != TriggerType.Logic && Settings.EffectiveType != TriggerType.Digital;

        public ICommand PreviousHysteresis => DecreaseCommand;

        public ICommand NextHysteresis => IncreaseCommand;

        protected override double RawValue { get => Settings.Hysteresis; set => Settings.Hysteresis = value; }

        protected override double Minimum => 0;

        protected override double Maximum => Settings.SourceRange;

        protected override double StepSize => Settings.SourceRange / 200.0;

        protected override string Unit => Settings.SourceUnit;

        public bool IsVisible => Settings.EffectiveType != TriggerType.None && Settings.EffectiveType != TriggerType.Logic && Settings.EffectiveType != TriggerType.Digital;
    }
}
