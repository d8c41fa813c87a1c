/*
 * Edits the post-trigger delay stored in Settings.Delay. It steps through the 1-2-5 sequence of
 * the time base class, but the upper limit is raised from that base's 10 seconds to 1000.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The post-trigger delay in seconds.
    /// </summary>
    public class TriggerTimeDelayValueViewModel : TriggerTimeValueViewModelBase
    {
        public TriggerTimeDelayValueViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber TimeDelay { get => Value; set => Value = value; }

        /// <summary>
        /// Editable only while the delay switch is on as well as available; while the switch is off
        /// the stored delay stays in the settings untouched.
        /// </summary>
        public bool IsEnabled => IsAvailable && Settings.DelayEnabled;

        public TriggerType TriggerType => Settings.EffectiveType;

        public ICommand PreviousTimeDelay => DecreaseCommand;

        public ICommand NextTimeDelay => IncreaseCommand;

        protected override double RawValue { get => Settings.Delay; set => Settings.Delay = value; }

        protected override double Maximum => 1000;
    }
}
