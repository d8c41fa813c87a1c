using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding
{
    public class SerialDecoderGroupViewModel : ViewModelBase
    {
    }
}
