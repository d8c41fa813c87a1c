/*
 * Exposes the demo channel's amplitude as an engineering number in volts. It hands the shared
 * value base its unit, its 0 to 20 V limits, and how to read and write
 * DemoSignalSettings.Amplitude.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>Peak amplitude of the selected demo channel's signal, 0 to 20 V.</summary>
    public class DemoSignalsAmplitudeViewModel : DemoSignalsValueViewModelBase
    {
        internal DemoSignalsAmplitudeViewModel(DemoSignalTarget target) : base(target)
        {
        }

        public EngineeringNumber Amplitude
        {
            get => ValueNumber;
            set => ValueNumber = value;
        }

        /// <summary>
        /// Off for the DC voltage wave type, and whenever no settings are selected.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings != null && Settings.WaveType != DemoWaveType.DcVoltage;

        protected override string Unit => "V";

        protected override double Min => 0;

        protected override double Max => 20;

        protected override double Read(DemoSignalSettings settings) => settings.Amplitude;

        protected override void Write(DemoSignalSettings settings, double value) => settings.Amplitude = value;
    }
}
