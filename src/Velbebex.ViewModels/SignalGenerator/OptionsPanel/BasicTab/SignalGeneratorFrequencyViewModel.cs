/*
 * Connects Settings.Frequency to the shared value view model, in hertz, limited to the device's
 * MinFrequencyHz and MaxFrequencyHz. Frequency wraps ValueNumber and also raises its own name when
 * set.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>Output frequency, within the device's range.</summary>
    public class SignalGeneratorFrequencyViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorFrequencyViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber Frequency
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(Frequency));
            }
        }

        /// <summary>
        /// The calculator is disabled when no device is present, when sweep is on, or when the wave
        /// type is DcVoltage.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings.Present && !Settings.SweepEnabled && Settings.WaveType != Velbebex.GarraRio.Model.Capture.DemoWaveType.DcVoltage;

        protected override string Unit => "Hz";

        /// <summary>
        /// Both limits are read from Capabilities at the time of each access.
        /// </summary>
        protected override double Min => Settings.Capabilities.MinFrequencyHz;

        protected override double Max => Settings.Capabilities.MaxFrequencyHz;

        protected override double Read() => Settings.Frequency;

        protected override void Write(double value) => Settings.Frequency = value;
    }
}
