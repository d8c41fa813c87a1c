using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The "more tools" toolbar tile: it opens, or closes, the more-tools options panel.
    /// </summary>
    public class MoreToolsToolbarViewModel : MoreToolsViewModelBase
    {
        public MoreToolsToolbarViewModel()
        {
            ShowPanel = new RelayCommand(MoreToolsOptionsPanelViewModel.Toggle);
        }

        public ICommand ShowPanel { get; }

        protected override void Open() => MoreToolsOptionsPanelViewModel.Toggle();

        protected override bool CanOpen() => true;
    }
}
