using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.MainWindow;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// The favourite tools as tiles of one namespace (toolbar or tools panel), in the order they
    /// were chosen. The list follows the favourites as they change.
    /// </summary>
    public sealed class FavouriteToolsList : IDisposable
    {
        private readonly string _namespace;
        private readonly MoreToolsModel _model;

        public FavouriteToolsList(string @namespace)
        {
            _namespace = @namespace;
            _model = MoreToolsModel.Instance;
            Refresh();
            _model.FavouritesChanged += Refresh;
        }

        public ObservableCollection<MoreToolsViewModelBase> Items { get; } = new ObservableCollection<MoreToolsViewModelBase>();

        /// <summary>Brings <see cref="Items"/> in line with the favourites: removes the old, adds the new.</summary>
        public void Refresh()
        {
            var favourites = _model.Favourites;

            foreach (var item in Items.Where(i => !favourites.Contains(i.ToolKey)).ToList())
            {
                Items.Remove(item);
                item.Dispose();
            }

            var types = MoreToolsCatalogue.TileTypes(_namespace);
            foreach (var key in favourites)
            {
                if (Items.Any(i => i.ToolKey == key))
                {
                    continue;
                }

                var type = types.FirstOrDefault(t => MoreToolsViewModelBase.KeyFromTypeName(t.Name) == key);
                var tile = type == null ? null : MoreToolsCatalogue.Create(type);
                if (tile != null)
                {
                    Items.Add(tile);
                }
            }
        }

        public void Dispose()
        {
            _model.FavouritesChanged -= Refresh;
            foreach (var item in Items)
            {
                item.Dispose();
            }
            Items.Clear();
        }
    }
}
