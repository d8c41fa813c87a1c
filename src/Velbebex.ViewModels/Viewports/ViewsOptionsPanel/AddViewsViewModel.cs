/*
 * Offers one add-view button per instrument kind, scope and spectrum, all acting on the same main
 * viewport grid. The list is fixed at construction and never changes.
 */
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>The "add view" buttons, one per view type.</summary>
    public class AddViewsViewModel : ViewModelBase
    {
        public AddViewsViewModel(MainViewportGridViewModel grids)
        {
            AddItems = new[]
            {
                new AddViewsItemViewModel(grids, InstrumentKind.Scope),
                new AddViewsItemViewModel(grids, InstrumentKind.Spectrum)
            };
        }

        public IReadOnlyList<AddViewsItemViewModel> AddItems { get; }
    }
}
