using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The favourites strip of the toolbar tray: the toolbar tile of each favourite tool, in the
    /// order the tools were chosen.
    /// </summary>
    public class FavouritesToolbarTrayViewModel : ViewModelBase
    {
        private readonly FavouriteToolsList _favourites = new FavouriteToolsList(MoreToolsCatalogue.ToolbarNamespace);

        public ObservableCollection<MoreToolsViewModelBase> FilteredFavouritesList => _favourites.Items;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _favourites.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
