/*
 * The external trigger input threshold in volts, from -5 to 5. It is editable only with triggering
 * on and the external source chosen. Previous and Next move it in 0.1 V steps on a 0.1 V grid
 * instead of using the 1-2-5 steps of the base class.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>Threshold of the external trigger input.</summary>
    public class SignalGeneratorExtTriggerThresholdViewModel : SignalGeneratorValueViewModelBase
    {
        public SignalGeneratorExtTriggerThresholdViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        public EngineeringNumber Threshold
        {
            get => ValueNumber;
            set
            {
                ValueNumber = value;
                RaisePropertyChanged(nameof(Threshold));
            }
        }

        /// <summary>
        /// The same test as Available on the external trigger type panel, so the threshold and the
        /// type selector appear together.
        /// </summary>
        public override bool Available => Settings.Present && Settings.TriggerEnabled && Settings.TriggerSource == TriggerSource.External;

        /// <summary>
        /// Mirrors Available under a second name for the view.
        /// </summary>
        public bool IsAdjustable => Available;

        /// <summary>
        /// Scales the value to tenths, adds the step, rounds and scales back, so an off-grid value
        /// snaps to the grid. For example, 1.23 V with Next gives round(13.3) / 10 = 1.3 V, and
        /// with Previous gives round(11.3) / 10 = 1.1 V. The result is then clamped to -5..5.
        /// </summary>
        protected override void Step(int steps) => Write(System.Math.Max(Min, System.Math.Min(Max, System.Math.Round(Read() * 10 + steps) / 10)));

        protected override string Unit => "V";

        protected override double Min => -5;

        protected override double Max => 5;

        protected override double Read() => Settings.ExtTriggerThreshold;

        protected override void Write(double value) => Settings.ExtTriggerThreshold = value;
    }
}
