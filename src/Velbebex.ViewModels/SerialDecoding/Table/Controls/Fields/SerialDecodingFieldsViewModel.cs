using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    public class SerialDecodingFieldsViewModel : ViewModelBase
    {
    }
}
