using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The tools panel under the properties sheet: the "more tools" tile, then the tools-panel
    /// tile of each favourite tool.
    /// </summary>
    public class ToolsPanelViewModel : ViewModelBase
    {
        private readonly FavouriteToolsList _favourites = new FavouriteToolsList(MoreToolsCatalogue.ToolsPanelNamespace);

        public MoreToolsToolsPanelViewModel MoreToolsToolsPanelViewModel { get; } = new MoreToolsToolsPanelViewModel();

        public ObservableCollection<MoreToolsViewModelBase> FilteredFavouritesList => _favourites.Items;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _favourites.Dispose();
                MoreToolsToolsPanelViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
