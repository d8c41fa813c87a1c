using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Awg
{
    public class AwgMemberBodyViewModel : ViewModelBase
    {
    }
}
