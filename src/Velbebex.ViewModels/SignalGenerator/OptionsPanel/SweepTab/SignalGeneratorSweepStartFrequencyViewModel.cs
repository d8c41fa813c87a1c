/*
 * Exposes the sweep start frequency in hertz as a calculator entry over the shared generator
 * settings. The base class does the range check, the 1-2-5 stepping and the refresh on change.
 * This class adds the bound property, the unit and range, and a sweep-only enable rule.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Sweep start frequency.</summary>
    public class SignalGeneratorSweepStartFrequencyViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorSweepStartFrequencyViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber StartFrequency
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                // Raises the change under this property's own name so a binding to StartFrequency
                // re-reads. A value refused by the base setter still raises it, so the view shows
                // the unchanged value again.
                RaisePropertyChanged(nameof(StartFrequency));
            }
        }

        /// <summary>
        /// The entry can be edited only with a generator present and the sweep switched on.
        /// </summary>
        public override bool IsCalculatorEnabled => Settings.Present && Settings.SweepEnabled;

        protected override string Unit => "Hz";

        /// <summary>
        /// The limits come from the device capabilities, the same ones the stop frequency uses.
        /// </summary>
        protected override double Min => Settings.Capabilities.MinFrequencyHz;

        protected override double Max => Settings.Capabilities.MaxFrequencyHz;

        protected override double Read() => Settings.SweepStartFrequency;

        protected override void Write(double value) => Settings.SweepStartFrequency = value;
    }
}
