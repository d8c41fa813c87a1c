/*
 * Connects Settings.Offset to the shared value view model, in volts, over a symmetric range of
 * plus and minus MaxOffsetVolts. Step is overridden so each step moves the offset to the next
 * tenth of a volt.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>DC offset of the output.</summary>
    public class SignalGeneratorOffsetViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorOffsetViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber Offset
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(Offset));
            }
        }

        /// <summary>
        /// The value is rounded to tenths after the step, then clamped. From 0.34 with +1: 3.4 + 1
        /// = 4.4, which rounds to 4, giving 0.4. With -1: 2.4 rounds to 2, giving 0.2.
        /// </summary>
        protected override void Step(int steps) => Write(System.Math.Max(Min, System.Math.Min(Max, System.Math.Round(Read() * 10 + steps) / 10)));

        protected override string Unit => "V";

        /// <summary>
        /// The lower limit is the negated maximum, so the range is symmetric around zero.
        /// </summary>
        protected override double Min => -Settings.Capabilities.MaxOffsetVolts;

        protected override double Max => Settings.Capabilities.MaxOffsetVolts;

        protected override double Read() => Settings.Offset;

        protected override void Write(double value) => Settings.Offset = value;
    }
}
