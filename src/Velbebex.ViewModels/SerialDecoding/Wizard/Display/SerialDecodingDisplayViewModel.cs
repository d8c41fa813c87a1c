using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    public class SerialDecodingDisplayViewModel : ViewModelBase
    {
    }
}
