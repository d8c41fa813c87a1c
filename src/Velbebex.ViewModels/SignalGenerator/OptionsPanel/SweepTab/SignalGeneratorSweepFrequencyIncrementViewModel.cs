/*
 * Connects Settings.SweepIncrement to the shared value view model, in hertz, within the same
 * frequency limits as the output frequency. FrequencyIncrement wraps ValueNumber and raises its
 * own name when set.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Frequency added at each sweep step.</summary>
    public class SignalGeneratorSweepFrequencyIncrementViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorSweepFrequencyIncrementViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber FrequencyIncrement
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(FrequencyIncrement));
            }
        }

        /// <summary>
        /// The calculator is enabled only while a device is present and sweep is on.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings.Present && Settings.SweepEnabled;

        protected override string Unit => "Hz";

        /// <summary>
        /// The step shares the output frequency's limits, MinFrequencyHz to MaxFrequencyHz from
        /// Capabilities.
        /// </summary>
        protected override double Min => Settings.Capabilities.MinFrequencyHz;

        protected override double Max => Settings.Capabilities.MaxFrequencyHz;

        protected override double Read() => Settings.SweepIncrement;

        protected override void Write(double value) => Settings.SweepIncrement = value;
    }
}
