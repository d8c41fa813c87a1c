using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>Lays the views out one per viewport, in a near-square grid.</summary>
    public class LayoutViewsViewModel : ViewModelBase
    {
        public LayoutViewsViewModel(MainViewportGridViewModel grids)
        {
            OnePerViewport = new RelayCommand(() => grids.MainGrid.Arrange());
        }

        public ICommand OnePerViewport { get; }
    }
}
