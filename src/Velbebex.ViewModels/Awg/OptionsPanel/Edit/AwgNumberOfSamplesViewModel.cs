/*
 * Sets how many samples the buffer holds, from AwgEditorModel.MinSamples to the model's MaxSamples
 * in steps of 1. The shown value is read from the current sample count, and writing asks the model
 * for the new length.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    /// <summary>Number of samples in the buffer (resamples the waveform).</summary>
    public class AwgNumberOfSamplesViewModel : AwgValueViewModelBase
    {
        public AwgNumberOfSamplesViewModel(AwgEditorModel model) : base(model)
        {
        }

        public EngineeringNumber NumberOfSamples
        {
            get => CurrentValue;
            set
            {
                // NumberOfSamples is a named wrapper around CurrentValue, so its own name is
                // raised for the binding.
                CurrentValue = value;
                RaisePropertyChanged(nameof(NumberOfSamples));
            }
        }

        public override bool Available => true;

        protected override string Unit => "";

        protected override double Min => AwgEditorModel.MinSamples;

        protected override double Max => Model.MaxSamples;

        protected override double StepSize => 1;

        protected override double Read() => Model.Samples.Count;

        protected override void Write(double value)
        {
            // The value is rounded to the nearest whole count, with .5 going to the even neighbour
            // by default, so 1000.6 becomes 1001 and 1000.5 becomes 1000.
            Model.SetNumberOfSamples((int)System.Math.Round(value));
        }
    }
}
