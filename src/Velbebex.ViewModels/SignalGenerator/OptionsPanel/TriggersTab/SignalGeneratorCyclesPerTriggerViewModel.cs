using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    public class SignalGeneratorCyclesPerTriggerViewModel : ViewModelBase
    {
    }
}
