using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    public class SignalGeneratorSweepFrequencyIncrementViewModel : ViewModelBase
    {
    }
}
