/*
 * One selectable sweep direction. The text key and the image name are both built from the enum
 * value's name. The two closures passed to the base capture the settings: one tests whether
 * SweepType equals this value, and the other sets it.
 */
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>One sweep direction button.</summary>
    public class SignalGeneratorSweepTypeChoiceViewModel : SignalGeneratorChoiceViewModelBase
    {
        public SignalGeneratorSweepTypeChoiceViewModel(SignalGeneratorSettings s, SweepType value)
            : base("SigGen.SweepType." + value, ImageFor("Sweep" + value), () => s.SweepType == value, () => s.SweepType = value)
        {
            Value = value;
        }

        public SweepType Value { get; }
    }
}
