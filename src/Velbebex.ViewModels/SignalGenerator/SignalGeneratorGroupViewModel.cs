using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator
{
    public class SignalGeneratorGroupViewModel : ViewModelBase
    {
    }
}
