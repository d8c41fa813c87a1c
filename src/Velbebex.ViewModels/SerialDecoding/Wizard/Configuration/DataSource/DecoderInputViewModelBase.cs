using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    public abstract class DecoderInputViewModelBase : ViewModelBase
    {
    }
}
