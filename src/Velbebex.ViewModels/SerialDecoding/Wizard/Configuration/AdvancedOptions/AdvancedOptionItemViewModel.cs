using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class AdvancedOptionItemViewModel : ViewModelBase
    {
    }
}
