/*
 * Shows a left-aligned strip of favourite tool tiles that mirrors the view model's filtered
 * favourites collection. Collection change events add, remove or clear tiles; each tile comes from
 * the view locator, is keyed by its view model's type name, is sized 64 by 52 and is put into a
 * Layout. On every size allocation the strip's width is cut to the leading tiles that fit whole,
 * and ReflowItems places those tiles left to right and moves the rest out of sight. A tile's own
 * size allocation queues a resize, so the fit is worked out again. Tiles and the stylesheet are
 * held in a composite disposable that Dispose releases.
 */
namespace GarraRio.GTK.Toolbars {
    using GarraRio.GTK.Common;
    using GarraRio.GTK.MoreTools;
    using Gtk;
    using GarraRio.GTK.Helpers.Theme;
    using Velbebex.ViewModels.MoreTools;
    using Velbebex.ViewModels.Toolbars;
    using System;
    using System.Collections.Specialized;
    using System.Reactive.Disposables;
    using System.Collections.Generic;
    using System.Linq;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.MVVM.IoC;
    using GarraRioViews;
    using Velbebex.Helpers.Extensions.Enumerable;

    public class FavouritesToolbarTrayView : HBox {
        /// <summary>
        /// The locator is resolved once from the container's default instance and is shared by
        /// every tray.
        /// </summary>
        private static readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly FavouritesToolbarTrayViewModel viewModel;
        private ThemeCssProvider styleSheet;
        private VariableSubstitutionEngine sheetResources;
        private Layout favourites;
        private Box borderContainer;
        /// <summary>
        /// The dictionary blocks duplicate keys, while the list keeps the order in which tiles were
        /// added, which is the left-to-right order that the fit and reflow loops walk.
        /// </summary>
        private readonly Dictionary<string, MoreToolsItemControl> favouritesControls = new Dictionary<string, MoreToolsItemControl>();
        private readonly List<MoreToolsItemControl> favouritesControlsList = new List<MoreToolsItemControl>();
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public FavouritesToolbarTrayView(FavouritesToolbarTrayViewModel vm) {
            this.viewModel = vm;
            // The order matters: BuildView creates the layout that tiles are put into, SetBorders
            // creates the stylesheet before it joins the disposable, and Invalidate runs last so
            // the view model's updates reach handlers that are already attached.
            this.BuildView();
            this.BindToViewModel();
            SetBorders(false);
            this.disposable.Add(this.styleSheet);
            this.viewModel.Invalidate();
        }

        private void BuildView() {
            this.Margin   = 0;
            this.Halign = Align.Fill;
            this.Hexpand  = true;
            // The layout's virtual canvas is made as wide as possible so any x position is valid;
            // the visible width is set through WidthRequest in OnSizeAllocated.
            this.favourites = new Layout(null, null) { 
                Width          = int.MaxValue,
                Height         = 52,
                Hexpand        = false,
                Halign         = Align.Start,
                Margin         = 0,
                Name           = "_beltLayout", 
            };

            var dragArea = new EventBox {
                Name = "daBox",
            };

            dragArea.Add(this.favourites);

            var iconBox = new HBox() {
                Name =  "iconBox"
            };
            iconBox.PackStart(dragArea, false, false, 0);

            this.borderContainer = new Box(Orientation.Horizontal, 0) { 
                Margin = 0,
                HeightRequest = 52,
                Name = "_borderContainer",
            };            

            // The border box and the icon row are both attached at cell (0,0), so they overlap in
            // the same area of the grid.
            var overlayGrid = new Grid { Halign = Align.Start, Hexpand = false, ResizeMode = ResizeMode.Immediate } ;
            overlayGrid.Name = "overlayGrid";
            overlayGrid.Attach(this.borderContainer, 0, 0, 1, 1);

            Box overlayGridAttachedHorizontalBox = new Box(Orientation.Horizontal, 0) { iconBox };
            overlayGridAttachedHorizontalBox.Name = "overlayGridAttachedHorizontalBox";
            overlayGrid.Attach(overlayGridAttachedHorizontalBox, 0, 0, 1, 1);

            this.PackStart(overlayGrid, false, false, 0);

            var expanderBox = new EventBox {
                Halign = Align.Fill,
                Hexpand = true,
                Name = "expander",
            };
            // The expander takes up all the remaining width, so the strip keeps only the width its
            // tiles need.
            this.PackEnd(expanderBox, true, true, 0);
        }

        private void SetBorders(bool bordered) {
            // Every call in this class passes false, so the border is drawn 0px wide.
            var number = bordered ? "1" : "0";
            var sheetDefinition = @"
@define-color border_color {{MultiStateNormalForegroundColor}};

.ftb_border {
  border: " + number + @"px solid @border_color;
  border-radius: {{$largeCornerRadius}};
}
";
            // The engine is created once and reused; the {{$disabled}} placeholder maps to
            // "insensitive" for the GtkVersion(3, 18) entry and to "disabled" for the entry with
            // no version.
            this.sheetResources = this.sheetResources ?? new VariableSubstitutionEngine();
            this.sheetResources.Define($"disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            // The first call creates the provider; later calls reload CSS into that same provider,
            // so the instance held by the disposable stays the one in use.
            if (this.styleSheet == null) {
                this.styleSheet = new ThemeCssProvider(sheetDefinition, this.sheetResources);
            }
            else {
                this.styleSheet.LoadCss(sheetDefinition);
            }
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation) {
            // Allocations that arrive while the tray has no parent are ignored.
            if (this.Parent == null) { return; }

            // The one-pixel reserve makes an exact fit fail. With 64 px tiles, a 129 px allocation
            // gives a limit of 128 and fits two tiles, but a 128 px allocation gives 127 and fits
            // only one.
            var maxWidth = allocation.Width - 1;

            var spaceUsed = 0;

            // Counts only the leading tools that fit whole, e.g. 200 px allocated with 64 px items
            // gives 128, two tools; stops at the first misfit so no gaps appear. A tool not yet
            // allocated counts with its width request, so the first allocation already fits them.
            foreach(var item in favouritesControlsList) {
                if (spaceUsed + Math.Max(item.AllocatedWidth, item.WidthRequest) > maxWidth) {
                    break;
                }
                spaceUsed += Math.Max(item.AllocatedWidth, item.WidthRequest);
            }

            // The layout asks for exactly the width of the whole tiles, so a partly fitting tile
            // is never shown.
            favourites.WidthRequest = spaceUsed;

            // Tiles are repositioned before the base allocation so that they use the width request
            // set just above.
            ReflowItems();
            base.OnSizeAllocated(allocation);
        }

        private void ReflowItems() {
            // Child notifications are frozen while tiles move and thawed at the end, so the moves
            // are handled as one batch.
            favourites.FreezeChildNotify();

            var spaceUsed = 0;

            // Once a tile misfits, this flag stays false, so every later tile is hidden too, even
            // a narrower one that would fit.
            var validItem = true;

            foreach(var item in favouritesControlsList) {
                // The limit is the larger of the layout's allocated width and its width request,
                // so before the first allocation the request set in OnSizeAllocated applies.
                if (validItem && spaceUsed + Math.Max(item.AllocatedWidth, item.WidthRequest) <= Math.Max(favourites.AllocatedWidth, favourites.WidthRequest)) {
                    favourites.Move(item, spaceUsed, 0);
                    spaceUsed += Math.Max(item.AllocatedWidth, item.WidthRequest);
                } else {
                    validItem = false;
                    // Hidden items are moved to a negative y equal to their height (their height
                    // request before the first layout) and the strip's, which places them above the
                    // visible area together with the caption a tile draws below its height.
                    favourites.Move(item, 0, 0 - Math.Max(item.AllocatedHeight, item.HeightRequest) - (int)favourites.Height);
                }
            }
            // The border CSS is reloaded into the existing provider after every reflow.
            SetBorders(false);
            favourites.ThawChildNotify();
        }

        private void BindToViewModel() {
            // The handler is attached before the existing items are added, so items arriving later
            // are also picked up.
            this.viewModel.FilteredFavouritesList.CollectionChanged += Collection_ChangedHandler;
            foreach(var item in this.viewModel.FilteredFavouritesList) {
                AddToolToUi(item);
            }
        }

        private void Collection_ChangedHandler(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Add, Remove and Reset change the tiles; other actions such as Replace or Move
            // pass through the switch with no effect.
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach(MoreToolsViewModelBase item in e.NewItems) {
                        this.AddToolToUi(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach(MoreToolsViewModelBase item in e.OldItems) {
                        this.RemoveToolFromUi(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset removes every tile and does not read the collection again.
                    this.RemoveAllToolsFromUi();
                    break;
            }
        }

        private void AddToolToUi(MoreToolsViewModelBase viewModel) {
            var key = GetName(viewModel);
            if (key == null) { return; }

            // Only one tile is kept per view model type, so a second instance of the same type is
            // ignored.
            if (this.favouritesControls.ContainsKey(key)) { return; }

            // When the locator returns anything other than a MoreToolsItemControl, nothing is
            // added.
            if (!(ViewLocator.CreateView(viewModel.GetType(), viewModel) is MoreToolsItemControl toolItem)) {
                return;
            }

            this.favouritesControls.Add(key, toolItem);
            toolItem.Margin = 0;
            // The 64 by 52 size matches the strip's 52 px height and is the width step that the
            // fit loop adds up.
            toolItem.WidthRequest = 64;
            toolItem.HeightRequest = 52;
            this.favouritesControlsList.Add(toolItem);
            AddChildToUi(toolItem);
            disposable.Add(toolItem);
        }

        private void AddChildToUi(MoreToolsItemControl toolItem) {
            toolItem.SizeAllocated += ToolItem_SizeAllocated;
            toolItem.ShowAll();
            // The tile is put at the origin and then moved to its slot, or out of sight, by
            // ReflowItems.
            this.favourites.Put(toolItem, 0, 0);
            ReflowItems();
        }

        private void ToolItem_SizeAllocated(object sender, SizeAllocatedArgs args) {
            // A resize of any tile queues a resize of the tray, which runs OnSizeAllocated and its
            // fit again.
            this.QueueResizeNoRedraw();
        }

        private void RemoveToolFromUi(MoreToolsViewModelBase viewModel) {
            var key = GetName(viewModel);
            // The lookup uses the type name, so any instance of a registered type removes that
            // type's tile.
            if (!this.favouritesControls.ContainsKey(key)) {
                return;
            }

            var toRemove = this.favouritesControls[key];
            // The layout is checked for the tile before Remove is called on it.
            if (this.favourites.Children.Any(x => x.Equals(toRemove))) {
                this.favourites.Remove(toRemove);
            }
            
            this.favouritesControlsList.Remove(toRemove);
            this.favouritesControls.Remove(key);
            RemoveChildFromUi(toRemove);
            // The fit is recomputed at once with the current allocation, so the tiles after the
            // removed one move left.
            this.OnSizeAllocated(this.Allocation);
            // The tile leaves the disposable because RemoveChildFromUi has already disposed it.
            disposable.Remove(toRemove);
        }

        private void RemoveAllToolsFromUi() {
            // The layout is emptied first, then each tile in the list is passed to
            // RemoveChildFromUi, then both indexes are cleared.
            this.RemoveChildrenFromLayout();

            this.favouritesControlsList.DoLazy(RemoveChildFromUi);

            this.favouritesControls.Clear();
            this.favouritesControlsList.Clear();
        }

        private void RemoveChildrenFromLayout() {
            // Index 0 is removed on each pass because every removal shrinks the Children array.
            while (this.favourites.Children.Length != 0) {
                var child = this.favourites.Children[0];
                this.favourites.Remove(child);
            }
        }

        private void RemoveChildFromUi(Widget item) {
            // The handler is unhooked before disposal so a disposed tile cannot queue a resize.
            item.SizeAllocated -= ToolItem_SizeAllocated;
            item.Dispose();
        }

        private static string GetName(MoreToolsViewModelBase viewModel) {
            // The view model's type name is the tile key, so keys are unique per type, not per
            // instance.
            return viewModel.GetType().Name;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The handler is detached first so collection events cannot reach the tray while
                // it is being torn down.
                this.viewModel.FilteredFavouritesList.CollectionChanged -= Collection_ChangedHandler;
                this.RemoveAllToolsFromUi();
                this.disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
