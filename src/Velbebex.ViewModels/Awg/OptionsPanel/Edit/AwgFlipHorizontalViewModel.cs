using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Edit
{
    public class AwgFlipHorizontalViewModel : ViewModelBase
    {
    }
}
