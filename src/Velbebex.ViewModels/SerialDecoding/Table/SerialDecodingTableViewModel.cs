using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    public class SerialDecodingTableViewModel : ViewModelBase
    {
    }
}
