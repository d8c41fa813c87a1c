/*
 * Builds one wave type button: a resource id made from the value's name, the matching image, a
 * selected test, and an action that writes the type. The lambdas read the settings each time they
 * run, so the button follows later changes.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>One wave type button.</summary>
    public class SignalGeneratorWaveTypeChoiceViewModel : SignalGeneratorChoiceViewModelBase
    {
        public SignalGeneratorWaveTypeChoiceViewModel(SignalGeneratorSettings s, DemoWaveType value)
            : base("SigGen.WaveType." + value, ImageFor(value.ToString()), () => s.WaveType == value && !s.IsArbitrary, () => s.WaveType = value)
        {
            Value = value;
        }

        public DemoWaveType Value { get; }
    }
}
