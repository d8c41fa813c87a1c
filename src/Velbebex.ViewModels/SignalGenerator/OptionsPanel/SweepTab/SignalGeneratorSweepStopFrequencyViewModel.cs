/*
 * Exposes the sweep stop frequency in hertz as a calculator entry over the shared generator
 * settings. It mirrors the start frequency entry: the base class checks the range, steps the value
 * and refreshes it, and this class adds the bound property and a sweep-only enable rule.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Sweep stop frequency.</summary>
    public class SignalGeneratorSweepStopFrequencyViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorSweepStopFrequencyViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber StopFrequency
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                // Notifies under StopFrequency so its binding re-reads, even when the base setter
                // refused the value and nothing was written.
                RaisePropertyChanged(nameof(StopFrequency));
            }
        }

        /// <summary>
        /// The entry can be edited only while a generator is present and the sweep is on.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings.Present && Settings.SweepEnabled;

        protected override string Unit => "Hz";

        /// <summary>
        /// The range is the capability range of the device, shared with the start frequency.
        /// </summary>
        protected override double Min => Settings.Capabilities.MinFrequencyHz;

        protected override double Max => Settings.Capabilities.MaxFrequencyHz;

        protected override double Read() => Settings.SweepStopFrequency;

        protected override void Write(double value) => Settings.SweepStopFrequency = value;
    }
}
