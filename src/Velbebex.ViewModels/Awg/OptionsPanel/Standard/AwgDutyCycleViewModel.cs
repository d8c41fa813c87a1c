using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    public class AwgDutyCycleViewModel : ViewModelBase
    {
    }
}
