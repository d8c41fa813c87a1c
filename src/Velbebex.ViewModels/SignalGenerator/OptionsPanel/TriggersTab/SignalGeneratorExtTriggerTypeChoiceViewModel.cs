/*
 * One selectable external trigger type. The text key and the image name come from the enum value's
 * name. The two closures capture the settings: one tests whether ExtTriggerType equals this value,
 * and the other assigns it.
 */
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>One external trigger type button.</summary>
    public class SignalGeneratorExtTriggerTypeChoiceViewModel : SignalGeneratorChoiceViewModelBase
    {
        public SignalGeneratorExtTriggerTypeChoiceViewModel(SignalGeneratorSettings s, ExtTriggerType value)
            : base("SigGen.ExtTriggerType." + value, ImageFor("Trigger" + value), () => s.ExtTriggerType == value, () => s.ExtTriggerType = value)
        {
            Value = value;
        }

        public ExtTriggerType Value { get; }
    }
}
