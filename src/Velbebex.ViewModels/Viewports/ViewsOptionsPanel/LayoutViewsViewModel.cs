/*
 * Exposes one command that asks the main viewport grid to lay out a scope view per channel. The
 * view model holds no state of its own beyond that command.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>Scope per channel: one scope view for each enabled channel.</summary>
    public class LayoutViewsViewModel : ViewModelBase
    {
        public LayoutViewsViewModel(MainViewportGridViewModel grids)
        {
            OnePerViewport = new RelayCommand(() => grids.ScopePerChannel());
        }

        public ICommand OnePerViewport { get; }
    }
}
