/*
 * Shows a scrolled FlowBox that mirrors viewModel.AllLozenges, with one widget per lozenge view
 * model. Each widget is built by the view locator and stored in a dictionary keyed by its view
 * model. On every collection change, the handler ignores the event arguments and compares the
 * dictionary with the collection: it destroys the tiles of view models that are gone and creates
 * tiles for new ones. The constructor calls the same handler with null arguments to build the
 * first set of tiles. Dispose detaches the handler from the collection.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Masks;

namespace GarraRio.GTK.Masks
{
    /// <summary>
    /// The body of the masks viewport: one test result tile per applied mask, side by side,
    /// following the masks as they are added and removed.
    /// </summary>
    public class MasksLozengesView : ScrolledWindow
    {
        /// <summary>
        /// Resolved from the default IoC container when the view is constructed, so IViewLocator
        /// must already be registered by then.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly MasksLozengesViewModel viewModel;
        private readonly FlowBox tiles = new FlowBox { SelectionMode = SelectionMode.None, ColumnSpacing = 10, RowSpacing = 5, Valign = Align.Start };
        /// <summary>
        /// Lozenges are matched by their own Equals/GetHashCode, through both Contains and
        /// ContainsKey.
        /// </summary>
        private readonly Dictionary<MaskLozengeViewModel, Widget> views = new Dictionary<MaskLozengeViewModel, Widget>();

        public MasksLozengesView(MasksLozengesViewModel vm)
        {
            viewModel = vm;
            Hexpand = true;
            Vexpand = true;
            Add(tiles);
            viewModel.AllLozenges.CollectionChanged += OnLozengesChanged;
            tiles.Show();
            Show();
            // Null sender and arguments are fine because the handler reads neither.
            OnLozengesChanged(null, null);
        }

        private void OnLozengesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // ToList is needed because the loop removes keys from views, and enumerating Keys
            // while it changes would throw.
            foreach (MaskLozengeViewModel gone in views.Keys.Where(l => !viewModel.AllLozenges.Contains(l)).ToList())
            {
                Widget child = views[gone];
                views.Remove(gone);
                // FlowBox wraps each added widget in a FlowBoxChild, so the wrapper is what must
                // be removed. If the widget has no parent, the widget itself is removed.
                tiles.Remove(child.Parent ?? child);
                child.Destroy();
            }
            foreach (MaskLozengeViewModel added in viewModel.AllLozenges.Where(l => !views.ContainsKey(l)).ToList())
            {
                // If the locator returns no Widget, the lozenge gets no dictionary entry, so the
                // next change tries to create its view again.
                if (viewLocator.CreateView(added.GetType(), added) is Widget view)
                {
                    views[added] = view;
                    tiles.Add(view);
                    // Shows the FlowBoxChild wrapper that Add created, so the new tile becomes
                    // visible.
                    view.Parent?.Show();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                viewModel.AllLozenges.CollectionChanged -= OnLozengesChanged;
            }
            base.Dispose(disposing);
        }
    }
}
