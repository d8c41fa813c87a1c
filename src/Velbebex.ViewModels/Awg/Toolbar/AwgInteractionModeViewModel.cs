using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    public class AwgInteractionModeViewModel : ViewModelBase
    {
    }
}
