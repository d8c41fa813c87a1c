using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    public class AwgResetZoomViewModel : ViewModelBase
    {
    }
}
