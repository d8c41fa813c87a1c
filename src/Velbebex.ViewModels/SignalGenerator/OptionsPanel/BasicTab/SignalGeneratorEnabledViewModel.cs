using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    public class SignalGeneratorEnabledViewModel : ViewModelBase
    {
    }
}
