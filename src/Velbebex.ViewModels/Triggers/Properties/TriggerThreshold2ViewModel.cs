/*
 * Edits the second trigger threshold in the source's unit, bounded symmetrically by the source
 * range, for example -5 to 5 when SourceRange is 5. Its previous and next commands step the value
 * through the base class.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Threshold 2, used by the window, window pulse width, window dropout and runt types.
    /// </summary>
    public class TriggerThreshold2ViewModel : TriggerValueViewModelBase
    {
        public TriggerThreshold2ViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Threshold2 { get => Value; set => Value = value; }

        /// <summary>
        /// Requires both the base conditions and a settings type that uses a second threshold.
        /// IsVisible below tests only the second of these.
        /// </summary>
        public override bool IsAvailable => base.IsAvailable && Settings.HasThreshold2;

        public ICommand PreviousThreshold => DecreaseCommand;

        public ICommand NextThreshold => IncreaseCommand;

        protected override double RawValue { get => Settings.Threshold2; set => Settings.Threshold2 = value; }

        protected override double Minimum => -Settings.SourceRange;

        protected override double Maximum => Settings.SourceRange;

        protected override string Unit => Settings.SourceUnit;

        public bool IsVisible => Settings.HasThreshold2;
    }
}
