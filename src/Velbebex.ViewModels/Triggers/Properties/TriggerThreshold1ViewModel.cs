using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Threshold 1 of the trigger source (the only threshold of edge types, one side of a window).
    /// </summary>
    public class TriggerThreshold1ViewModel : TriggerValueViewModelBase
    {
        public TriggerThreshold1ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Threshold1 { get => Value; set => Value = value; }

        /// <summary>True when the type also uses threshold 2 (the header then says "Threshold 1").</summary>
        public bool IsTwoAvailable => Settings.HasThreshold2;

        public ICommand PreviousThreshold => DecreaseCommand;

        public ICommand NextThreshold => IncreaseCommand;

        protected override double RawValue { get => Settings.Threshold1; set => Settings.Threshold1 = value; }

        protected override double Minimum => -Settings.SourceRange;

        protected override double Maximum => Settings.SourceRange;

        protected override string Unit => Settings.SourceUnit;

        public bool IsVisible => Settings.EffectiveType != TriggerType.None && Settings.EffectiveType != TriggerType.Logic && Settings.EffectiveType != TriggerType.Digital;
    }
}
