using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    public class AwgStandardOptionsPanelViewModel : ViewModelBase
    {
    }
}
