using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    public class AwgFromChannelInfoSectionViewModel : ViewModelBase
    {
    }
}
