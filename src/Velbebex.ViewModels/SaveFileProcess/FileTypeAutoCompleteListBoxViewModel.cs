using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SaveFileProcess
{
    public class FileTypeAutoCompleteListBoxViewModel : ViewModelBase
    {
    }
}
