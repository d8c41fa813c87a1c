using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    public class SerialDecodingDecodersViewModel : ViewModelBase
    {
    }
}
