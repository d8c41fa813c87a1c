using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.OptionsPanel
{
    public class SignalGeneratorOptionsPanelViewModel : ViewModelBase
    {
    }
}
