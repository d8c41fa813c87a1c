using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    public abstract class PacketDisplayFormatViewModelBase : ViewModelBase
    {
    }
}
