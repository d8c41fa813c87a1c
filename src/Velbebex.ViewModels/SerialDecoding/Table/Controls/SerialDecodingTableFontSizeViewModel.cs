using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    public class SerialDecodingTableFontSizeViewModel : ViewModelBase
    {
    }
}
