/*
 * Connects Settings.SweepInterval to the shared value view model, in seconds. The interval is
 * limited to fixed bounds rather than device capabilities. IncrementTimeInterval wraps ValueNumber
 * and raises its own name when set.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Time between sweep steps.</summary>
    public class SignalGeneratorSweepIncrementTimeIntervalViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorSweepIncrementTimeIntervalViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber IncrementTimeInterval
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(IncrementTimeInterval));
            }
        }

        /// <summary>
        /// Like the frequency step, the calculator is enabled only while a device is present and
        /// sweep is on.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings.Present && Settings.SweepEnabled;

        protected override string Unit => "s";

        /// <summary>
        /// The bounds run from 1e-6 s to 1000 s, and no capability changes them.
        /// </summary>
        protected override double Min => 1e-6;

        protected override double Max => 1000;

        protected override double Read() => Settings.SweepInterval;

        protected override void Write(double value) => Settings.SweepInterval = value;
    }
}
