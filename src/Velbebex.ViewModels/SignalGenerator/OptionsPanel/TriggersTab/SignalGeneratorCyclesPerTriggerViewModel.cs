/*
 * A whole-number count of wave cycles per trigger, from 1 to 1,000,000. It can be entered through
 * the calculator, and Previous and Next step it by one instead of using the 1-2-5 steps of the
 * base class.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>Wave cycles played per trigger.</summary>
    public class SignalGeneratorCyclesPerTriggerViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorCyclesPerTriggerViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber CyclesPerTrigger
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(CyclesPerTrigger));
            }
        }

        /// <summary>
        /// Editable only with a generator present and triggering on.
        /// </summary>
        public override bool Available => Settings.Present && Settings.TriggerEnabled;

        /// <summary>
        /// Adds the step and clamps to the range. For example, 1,000,000 with Next gives 1,000,001,
        /// which is clamped back to 1,000,000.
        /// </summary>
        protected override void Step(int steps) => Write(System.Math.Max(Min, System.Math.Min(Max, Read() + steps)));

        /// <summary>
        /// Empty unit, because the value is a plain count.
        /// </summary>
        protected override string Unit => "";

        protected override double Min => 1;

        protected override double Max => 1000000;

        protected override double Read() => Settings.CyclesPerTrigger;

        /// <summary>
        /// Values from the calculator are rounded to an integer. Math.Round sends midpoints to the
        /// even number by default, so 2.5 is stored as 2.
        /// </summary>
        protected override void Write(double value) => Settings.CyclesPerTrigger = (int)System.Math.Round(value);
    }
}
