using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    public class SerialDecodingFilterAddViewModel : ViewModelBase
    {
    }
}
