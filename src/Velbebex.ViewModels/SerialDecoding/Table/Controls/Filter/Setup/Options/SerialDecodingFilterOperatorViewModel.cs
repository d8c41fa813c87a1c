using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    public class SerialDecodingFilterOperatorViewModel : ViewModelBase
    {
    }
}
