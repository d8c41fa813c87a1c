/*
 * Sets the duty cycle of the standard wave in percent, from 1 to 99 in steps of 1. It is available
 * only in Standard mode with the Square, Triangle or HalfSine shape, the only shapes listed where
 * the setting applies.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    /// <summary>Duty cycle of the standard shape, in percent.</summary>
    public class AwgDutyCycleViewModel : AwgValueViewModelBase
    {
        public AwgDutyCycleViewModel(AwgEditorModel model) : base(model)
        {
        }

        public EngineeringNumber DutyCycle
        {
            get => CurrentValue;
            set
            {
                // DutyCycle wraps CurrentValue for binding, so its own name is raised after the
                // value is set.
                CurrentValue = value;
                RaisePropertyChanged(nameof(DutyCycle));
            }
        }

        public override bool Available => Model.Mode == AwgInteractionMode.Standard && (Model.Shape == DemoWaveType.Square || Model.Shape == DemoWaveType.Triangle || Model.Shape == DemoWaveType.HalfSine);

        protected override string Unit => "%";

        /// <summary>
        /// The range 1 to 99 keeps both parts of the cycle non-empty.
        /// </summary>
        protected override double Min => 1;

        protected override double Max => 99;

        protected override double StepSize => 1;

        protected override double Read() => Model.DutyCycle;

        protected override void Write(double value)
        {
            // The value is stored and the standard wave is generated again, so the buffer shows
            // the new duty cycle immediately.
            Model.DutyCycle = value; Model.GenerateStandard();
        }
    }
}
