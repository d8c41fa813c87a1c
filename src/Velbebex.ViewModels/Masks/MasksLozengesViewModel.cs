/*
 * Maintains one MaskLozengeViewModel per mask in the model. Sync runs at construction and whenever
 * the model reports its Masks property changed. It removes and disposes tiles whose mask is gone
 * and appends tiles for new masks, so existing tiles keep their identity and order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Masks;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The test result tiles of the applied masks, one per mask, kept in step with the masks.
    /// </summary>
    public class MasksLozengesViewModel : MasksModelViewModelBase
    {
        public MasksLozengesViewModel(MasksModel model = null) : base(model)
        {
            Sync();
        }

        public ObservableCollection<MaskLozengeViewModel> AllLozenges { get; } = new ObservableCollection<MaskLozengeViewModel>();

        protected override void OnModelChanged(string propertyName)
        {
            if (propertyName == nameof(MasksModel.Masks))
            {
                Sync();
            }
        }

        private void Sync()
        {
            // ToList snapshots the stale tiles so the collection can change during the loop. E.g.
            // masks {M1, M3} and tiles {M1, M2}: M2's tile is removed here, then the next loop
            // adds a tile for M3.
            foreach (MaskLozengeViewModel tile in AllLozenges.Where(t => !Model.Masks.Contains(t.Mask)).ToList())
            {
                AllLozenges.Remove(tile);
                tile.Dispose();
            }
            foreach (Mask mask in Model.Masks.Where(m => AllLozenges.All(t => t.Mask != m)).ToList())
            {
                AllLozenges.Add(new MaskLozengeViewModel(mask, Model));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Tiles are disposed but left in the collection, which goes away with this view
                // model.
                foreach (MaskLozengeViewModel tile in AllLozenges)
                {
                    tile.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
