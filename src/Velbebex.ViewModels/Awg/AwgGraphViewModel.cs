using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg
{
    public class AwgGraphViewModel : ViewModelBase
    {
    }
}
