using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Draw
{
    public class AwgDrawTypeViewModel : ViewModelBase
    {
    }
}
