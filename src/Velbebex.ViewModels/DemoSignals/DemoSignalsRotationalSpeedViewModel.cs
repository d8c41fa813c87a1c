using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>Rotational speed (rpm) of the selected demo channel's signal.</summary>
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

        protected override double Min => 1;

        protected override double Max => 100000;

        protected override double Read(DemoSignalSettings settings) => settings.RotationalSpeed;

        protected override void Write(DemoSignalSettings settings, double value) => settings.RotationalSpeed = value;
    }
}
