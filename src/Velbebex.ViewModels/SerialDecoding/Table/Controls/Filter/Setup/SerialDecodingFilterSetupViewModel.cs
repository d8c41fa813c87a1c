using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup
{
    public class SerialDecodingFilterSetupViewModel : ViewModelBase
    {
    }
}
