using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    public class AwgBinaryBitStreamViewModel : ViewModelBase
    {
    }
}
