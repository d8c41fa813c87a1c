using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>A button that adds a view of one type (Scope or Spectrum) to the main grid.</summary>
    public class AddViewsItemViewModel : ViewModelBase
    {
        public AddViewsItemViewModel(MainViewportGridViewModel grids, InstrumentKind viewType)
        {
            ViewType = viewType;
            AddView = new RelayCommand(() => grids.AddView(ViewType));
        }

        public InstrumentKind ViewType { get; }

        public ICommand AddView { get; }
    }
}
