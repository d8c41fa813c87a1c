/*
 * Exposes the demo channel's DC offset in volts. It gives the shared value base its -20 to 20 V
 * limits and the read and write of DemoSignalSettings.Offset.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>DC offset of the selected demo channel's signal, ±20 V.</summary>
    public class DemoSignalsOffsetViewModel : DemoSignalsValueViewModelBase
    {
        internal DemoSignalsOffsetViewModel(DemoSignalTarget target) : base(target)
        {
        }

        public EngineeringNumber Offset
        {
            get => ValueNumber;
            set => ValueNumber = value;
        }

        /// <summary>
        /// There is no IsCalculatorEnabled override, so the base's rule applies to the offset.
        /// </summary>
        protected override string Unit => "V";

        protected override double Min => -20;

        protected override double Max => 20;

        protected override double Read(DemoSignalSettings settings) => settings.Offset;

        protected override void Write(DemoSignalSettings settings, double value) => settings.Offset = value;
    }
}
