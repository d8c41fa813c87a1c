/*
 * Exposes the demo channel's speed in revolutions per minute, stored in
 * DemoSignalSettings.RotationalSpeed. The calculator follows the same wave-type rule as the
 * frequency.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>Rotational speed (rpm) of the selected demo channel's signal: 60 × its frequency, over the frequency's range.</summary>
    public class DemoSignalsRotationalSpeedViewModel : DemoSignalsValueViewModelBase
    {
        internal DemoSignalsRotationalSpeedViewModel(DemoSignalTarget target) : base(target)
        {
        }

        public EngineeringNumber RotationalSpeed
        {
            get => ValueNumber;
            set => ValueNumber = value;
        }

        protected override string Unit => "rpm";

        public override bool IsCalculatorEnabled => Settings != null && Settings.WaveType != DemoWaveType.DcVoltage && Settings.WaveType != DemoWaveType.WhiteNoise;

        /// <summary>
        /// The limits are the frequency's limits times 60: 0.1 Hz × 60 = 6 rpm and 1 MHz × 60 = 6e7
        /// rpm.
        /// </summary>
        protected override double Min => 6;

        protected override double Max => 6e7;

        protected override double Read(DemoSignalSettings settings) => settings.RotationalSpeed;

        protected override void Write(DemoSignalSettings settings, double value) => settings.RotationalSpeed = value;
    }
}
