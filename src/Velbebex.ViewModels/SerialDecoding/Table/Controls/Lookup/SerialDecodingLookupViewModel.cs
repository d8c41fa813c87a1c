using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup
{
    public class SerialDecodingLookupViewModel : ViewModelBase
    {
    }
}
