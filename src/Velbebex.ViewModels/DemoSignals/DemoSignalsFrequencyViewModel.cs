/*
 * Exposes the demo channel's frequency in hertz. It gives the shared value base its 0.1 Hz to 1
 * MHz limits and the read and write of DemoSignalSettings.Frequency.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>Frequency of the selected demo channel's signal, 0.1 Hz to 1 MHz.</summary>
    public class DemoSignalsFrequencyViewModel : DemoSignalsValueViewModelBase
    {
        internal DemoSignalsFrequencyViewModel(DemoSignalTarget target) : base(target)
        {
        }

        public EngineeringNumber Frequency
        {
            get => ValueNumber;
            set => ValueNumber = value;
        }

        /// <summary>
        /// Off for the DC voltage and white noise wave types, and whenever no settings are
        /// selected.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings != null && Settings.WaveType != DemoWaveType.DcVoltage && Settings.WaveType != DemoWaveType.WhiteNoise;

        protected override string Unit => "Hz";

        protected override double Min => 0.1;

        protected override double Max => 1e6;

        protected override double Read(DemoSignalSettings settings) => settings.Frequency;

        protected override void Write(DemoSignalSettings settings, double value) => settings.Frequency = value;
    }
}
