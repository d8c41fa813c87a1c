using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The "more tools" tile at the head of the tools panel: it opens, or closes, the more-tools
    /// options panel.
    /// </summary>
    public class MoreToolsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public MoreToolsToolsPanelViewModel()
        {
            ShowPanel = new RelayCommand(MoreToolsOptionsPanelViewModel.Toggle);
        }

        public ICommand ShowPanel { get; }

        protected override void Open() => MoreToolsOptionsPanelViewModel.Toggle();

        protected override bool CanOpen() => true;
    }
}
