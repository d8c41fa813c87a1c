using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>Auto-arranges the views, or puts the splitters back to even spacing.</summary>
    public class AxisLayoutViewModel : ViewModelBase
    {
        public AxisLayoutViewModel(MainViewportGridViewModel grids)
        {
            AutoArrange = new RelayCommand(() => grids.MainGrid.Arrange());
            Reset = new RelayCommand(() => grids.MainGrid.ResetSplitters());
        }

        public ICommand AutoArrange { get; }

        public ICommand Reset { get; }
    }
}
