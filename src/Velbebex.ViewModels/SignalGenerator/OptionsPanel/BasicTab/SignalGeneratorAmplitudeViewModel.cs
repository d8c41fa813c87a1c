/*
 * Connects Settings.Amplitude to the shared value view model, with the unit Vpp and a range from 0
 * to the device's MaxPeakToPeakVolts. Amplitude wraps ValueNumber and raises its own name, so
 * bindings on Amplitude refresh.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>Peak-to-peak output amplitude.</summary>
    public class SignalGeneratorAmplitudeViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorAmplitudeViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber Amplitude
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(Amplitude));
            }
        }

        protected override string Unit => "Vpp";

        protected override double Min => 0;

        /// <summary>
        /// The limit is read from Capabilities on each access, so it follows the device's current
        /// capabilities.
        /// </summary>
        protected override double Max => Settings.Capabilities.MaxPeakToPeakVolts;

        protected override double Read() => Settings.Amplitude;

        protected override void Write(double value) => Settings.Amplitude = value;
    }
}
