/*
 * Exposes how many times the standard shape repeats in the buffer, as an editable whole number on
 * the AWG editor model. The overrides give the base class its limits and step, and read or write
 * Model.Cycles. Each write regenerates the buffer.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    /// <summary>Cycles of the standard shape in the buffer.</summary>
    public class AwgNumberOfCyclesViewModel : AwgValueViewModelBase
    {
        public AwgNumberOfCyclesViewModel(AwgEditorModel model) : base(model)
        {
        }

        /// <summary>
        /// Raises its own name after setting CurrentValue so that bindings to NumberOfCycles
        /// refresh.
        /// </summary>
        public EngineeringNumber NumberOfCycles
        {
            get => CurrentValue;
            set
            {
                CurrentValue = value;
                RaisePropertyChanged(nameof(NumberOfCycles));
            }
        }

        public override bool Available => Model.Mode == AwgInteractionMode.Standard;

        /// <summary>
        /// Empty because a count has no unit.
        /// </summary>
        protected override string Unit => "";

        /// <summary>
        /// Whole cycles from 1 to 1000 are allowed, in steps of 1.
        /// </summary>
        protected override double Min => 1;

        protected override double Max => 1000;

        protected override double StepSize => 1;

        protected override double Read() => Model.Cycles;

        protected override void Write(double value)
        {
            // Math.Round rounds half to even, so 2.6 becomes 3 but 2.5 becomes 2, before the int
            // cast and the regeneration.
            Model.Cycles = (int)System.Math.Round(value); Model.GenerateStandard();
        }
    }
}
