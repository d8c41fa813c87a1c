using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    public class SerialDecodingToolsPanelViewModel : ViewModelBase
    {
    }
}
