using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration
{
    public class SerialDecodingConfigurationViewModel : ViewModelBase
    {
    }
}
