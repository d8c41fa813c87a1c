/*
 * Exposes the standard shape's bottom level as an editable number on the AWG editor model. The
 * overrides give the base class its unit, limits and step, and read or write Model.Minimum.
 * MinimumWaveValue is CurrentValue under the name the view binds to.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    /// <summary>Lowest level of the standard shape.</summary>
    public class AwgMinimumWaveValueViewModel : AwgValueViewModelBase
    {
        public AwgMinimumWaveValueViewModel(AwgEditorModel model) : base(model)
        {
        }

        /// <summary>
        /// Raises its own name after setting CurrentValue so that bindings to MinimumWaveValue
        /// refresh.
        /// </summary>
        public EngineeringNumber MinimumWaveValue
        {
            get => CurrentValue;
            set
            {
                CurrentValue = value;
                RaisePropertyChanged(nameof(MinimumWaveValue));
            }
        }

        public override bool Available => Model.Mode == AwgInteractionMode.Standard;

        protected override string Unit => "V";

        /// <summary>
        /// This uses the same span as the maximum: with MaxVolts at 5, the minimum may be anywhere
        /// from -5 V to 5 V.
        /// </summary>
        protected override double Min => -Model.MaxVolts;

        protected override double Max => Model.MaxVolts;

        protected override double StepSize => 0.1;

        protected override double Read() => Model.Minimum;

        protected override void Write(double value)
        {
            // GenerateStandard runs after the level is stored, so the buffer is rebuilt with the
            // new minimum already in place.
            Model.Minimum = value; Model.GenerateStandard();
        }
    }
}
