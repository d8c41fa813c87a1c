/*
 * Shows an ObservableCollection in a single-column TreeView backed by a chain of models. A
 * ListStore mirrors the source, a TreeModelFilter hides rows whose converted text lacks the filter
 * substring, and a TreeModelSort orders the remaining rows with the injected comparer, which is
 * given the current filter before each comparison. CollectionChanged events add, remove or clear
 * ListStore rows; only the Add, Remove and Reset actions are mirrored. A mouse button release on a
 * selected row raises SelectedItemChanged with that item, unless a refilter or store change is in
 * progress. An optional icon renderer shares the text column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Application = Gtk.Application;
using Window = Gtk.Window;

namespace GarraRio.GTK.Controls
{
    public class FilterableListControl<T> : ThemedSlider
    {
        /// <summary>
        /// CSS applied to treeView under the tree_view_cell_renderer class in SetupTheme.
        /// </summary>
        static string resourceString =
@"
@define-color cell_fg_normal {{ButtonNormalForegroundColor}};
@define-color cell_bg_normal {{ButtonNormalBackgroundColor}};
@define-color cell_bg_highlighted {{ButtonNormalForegroundColor}};

@define-color cell_fg_hover {{ButtonHoverForegroundColor}};
@define-color cell_bg_hover {{ButtonHoverBackgroundColor}};

@define-color cell_fg_pressed {{ButtonPressedForegroundColor}};
@define-color cell_bg_pressed {{ButtonPressedBackgroundColor}};

@define-color cell_fg_selected {{ButtonSelectedForegroundColor}};
@define-color cell_bg_selected {{ButtonSelectedBackgroundColor}};

@define-color cell_border {{MultiStateNormalBorderColor}};

.tree_view_cell_renderer {
  color: @cell_fg_normal;
  background-color: @cell_bg_normal;
  border-top: 2px ridge {{ButtonNormalBorderColor}};
  border-right: 2px groove {{ButtonNormalBorderColor}};
  border-bottom: 2px groove {{ButtonNormalBorderColor}};
  border-left: 2px ridge {{ButtonNormalBorderColor}};
  border-radius: {{$normalCornerRadius}};
  font-size: {{$autoCompleteListBoxFont}};
  padding: 1px;
}

.tree_view_cell_renderer:hover {
  background-color: @cell_bg_hover;
}

.tree_view_cell_renderer:active {
  background-color: @cell_bg_highlighted;
}

.tree_view_cell_renderer:selected {
  color: @cell_fg_selected;
  background-color: @cell_bg_selected;
}
";

        // different to the autocomplete logic, models and converters are
        // injected directly via the constructor as we are never going to be bound
        // to node list viewmodels in an automation view
        private readonly ObservableCollection<T> sourceCollection;
        /// <summary>
        /// Produces both the displayed row text and the string that FilterEntries searches.
        /// </summary>
        private readonly Func<T, String> converter;
        /// <summary>
        /// May be null when the short constructor is used, but that constructor also passes an
        /// empty icon resource, so no icon renderer exists to call it.
        /// </summary>
        private readonly Func<T, bool> converterShowIcon;
        /// <summary>
        /// Receives the current filter through its Filter property before each compare in
        /// OrderEntries.
        /// </summary>
        private readonly IAutoCompleteListBoxComparer<T> comparer;

        private CellRendererText cellRenderText;
        private ListStore listStore;
        private TreeModelFilter filteredStore;
        private TreeModelSort sortedStore;
        private TreeView treeView;
        /// <summary>
        /// These three flags are raised only while the store is being changed or refiltered, so
        /// HandleButtonReleaseEvent ignores releases during those updates.
        /// </summary>
        private bool ignoreSourceChanges;
        private bool ignoreRefiltering;
        private bool ignoreRemoveEvents;
        private ThemedImage selectedImage;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// An empty filter makes every row visible.
        /// </summary>
        private String filter = String.Empty;
        /// <summary>
        /// A non-empty value turns on the icon renderer in ThemeTextSize; the constructor always
        /// overwrites this initial value.
        /// </summary>
        private readonly string iconResourceString = "";
        private ThemedImage image1;

        public event Action<T> SelectedItemChanged;

        /// <summary>
        /// The icon fields are assigned before Initialize because ThemeTextSize reads
        /// iconResourceString. ConnectModel subscribes before ResetStore copies the items that
        /// already exist into the ListStore.
        /// </summary>
        public FilterableListControl(ObservableCollection<T> sourceCollection, Func<T, String> converter, IAutoCompleteListBoxComparer<T> comparer, Func<T, bool> converterShowIcon, string iconResourceString) : base(true, false, false, null, null) {
            this.converterShowIcon = converterShowIcon;
            this.iconResourceString = iconResourceString;
            this.sourceCollection = sourceCollection ?? throw new ArgumentNullException(nameof(sourceCollection));
            this.converter = converter ?? throw new ArgumentNullException(nameof(converter));
            this.comparer = comparer ?? throw new ArgumentNullException(nameof(comparer));
            Initialize();
            ConnectModel();
            ConnectEvents();
            ResetStore();
        }

        public FilterableListControl(ObservableCollection<T> sourceCollection, Func<T, String> converter, IAutoCompleteListBoxComparer<T> comparer) : this(sourceCollection, converter, comparer, null, "") {
        }

        /// <summary>
        /// Keeps text wrapping 18 px narrower than the control: a request of 300 gives a wrap width
        /// of 282. This member hides the base property, so setting WidthRequest through a base-type
        /// reference skips the wrap update.
        /// </summary>
        public int WidthRequest {
            get {
                return base.WidthRequest;
            }
            set {
                base.WidthRequest = value;
                cellRenderText.WrapWidth = value - 18;
            }
        }

        void Initialize()
        {
            Vexpand = false;
            Hexpand = false;


            SetupTreeView();
        }

        void SetupTreeView()
        {
            // Column 0 stores the item object itself; every render, filter and sort function reads
            // it back with GetValue(iter, 0).
            listStore = new Gtk.ListStore(typeof(T));

            filteredStore = new TreeModelFilter(listStore, null);
            filteredStore.VisibleFunc = FilterEntries;

            sortedStore = new TreeModelSort(filteredStore);

            // A default sort function orders the rows even though no sort column is set.
            sortedStore.DefaultSortFunc = OrderEntries;

            treeView = new Gtk.TreeView();
            treeView.Model = sortedStore;
            treeView.EnableSearch = false;
            treeView.HeadersVisible = false;
            treeView.HoverSelection = false;
            treeView.Name = "TreeView";
            treeView.Selection.Mode = SelectionMode.Single;
            treeView.MarginRight = 9;
            treeView.CanFocus = false;

            cellRenderText = new CellRendererText()
            {
                WrapMode = Pango.WrapMode.WordChar,
                Ypad = 4,
                Xpad = 5,
            };

            var textColumn = treeView.AppendColumn("Title", cellRenderText, RenderText);
            ThemeTextSize(textColumn);

            Add(treeView);

            SetupTheme();
        }

        /// <summary>
        /// Adds the icon renderer only when an icon resource was given. selectedImage, in its
        /// default state, is drawn for unselected rows, and image1, in its Selected state, is drawn
        /// for the selected row. Both images are disposed with the control.
        /// </summary>
        private void ThemeTextSize(TreeViewColumn column)
        {
            if (!String.IsNullOrEmpty(iconResourceString)) {
                selectedImage = new ThemedImage(iconResourceString, false, 16, 16);
                disposables.Add(selectedImage);
                image1 = new ThemedImage(iconResourceString, false, 16, 16)
                {
                    CurrentState = ThemedIconState.Selected,
                };
                disposables.Add(image1);

                var pix = new CellRendererPixbuf();
                column.PackStart(pix, true);
                column.SetCellDataFunc(pix, RenderImage);
            }
        }

        /// <summary>
        /// A null filter is treated as empty, which shows every row.
        /// </summary>
        public void ApplyFilter(String filter)
        {
            this.filter = filter ?? String.Empty;
            RefilterStore();
        }

        public void ClearFilter()
        {
            filter = String.Empty;
            RefilterStore();
        }

        /// <summary>
        /// Searches sortedStore so the path matches what the view displays; an item that is absent
        /// or filtered out is ignored. The row is scrolled to the centre of the view before being
        /// selected.
        /// </summary>
        public void SelectItem(T item)
        {
            if (!TryFindIter(sortedStore, item, out var iter)) {
                return;
            }

            var pathSelected = sortedStore.GetPath(iter);

            treeView.ScrollToCell(pathSelected, null, true, 0.5f, 0.5f);
            treeView.Selection.SelectPath(pathSelected);
        }

        /// <summary>
        /// Scrolling is skipped before the view is realized.
        /// </summary>
        public void ClearSelection()
        {
            treeView.Selection.UnselectAll();
            if (treeView.IsRealized) {
                treeView.ScrollToPoint(0, 0);
            }
        }

        /// <summary>
        /// Walks filteredStore rather than sortedStore, so the result keeps the ListStore order,
        /// not the displayed sort order; an empty model yields an empty list.
        /// </summary>
        public IList<T> GetFilteredItems()
        {
            if (!filteredStore.GetIterFirst(out var iter)) {
                return new List<T>();
            }

            List<T> items = new List<T>();

            do {
                var item = filteredStore.GetValue(iter, 0);
                if (item is T result) {
                    items.Add(result);
                }
            }
            while (filteredStore.IterNext(ref iter));

            return items;
        }

        void ConnectModel()
        {
            this.sourceCollection.CollectionChanged += HandleSourceCollectionChanged;
            // The unsubscription is registered in disposables so disposing the control detaches it
            // from the source collection.
            this.disposables.Add(Disposable.Create(() => this.sourceCollection.CollectionChanged -= HandleSourceCollectionChanged));
        }

        void ConnectEvents()
        {
            treeView.ButtonReleaseEvent += HandleButtonReleaseEvent;
            this.disposables.Add(Disposable.Create(() => treeView.ButtonReleaseEvent -= HandleButtonReleaseEvent));
        }

        /// <summary>
        /// Reports only releases that leave a row selected; setting RetVal to true marks the event
        /// as handled.
        /// </summary>
        void HandleButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
        {
            if (this.ignoreRefiltering || this.ignoreSourceChanges || this.ignoreRemoveEvents) {
                return;
            }

            var view = sender as Gtk.TreeView;
            if (view == null) {
                return;
            }

            if (!view.Selection.GetSelected(out var model, out var iter)) {
                return;
            }

            T item;
            var selectedItem = model.GetValue(iter, 0);
            if (selectedItem is T t) {
                item = t;
            }
            else {
                return;
            }

            SelectedItemChanged?.Invoke(item);
            args.RetVal = true;
        }

        /// <summary>
        /// Matching is a case-insensitive substring test: with filter "ab", an item converted to
        /// "CAB" gives IndexOf 1 and stays visible. Rows that do not hold a T remain visible.
        /// </summary>
        bool FilterEntries(ITreeModel model, TreeIter iter)
        {
            if (string.IsNullOrEmpty(filter)) {
                return true;
            }

            T sample;
            var selectedItem = model.GetValue(iter, 0);
            if (selectedItem is T t) {
                sample = t;
            }
            else {
                return true;
            }
            return converter(sample).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Rows that do not hold a T compare as equal. The comparer's Filter is refreshed on every
        /// call, so the order can change with the filter.
        /// </summary>
        int OrderEntries(ITreeModel model, TreeIter a, TreeIter b)
        {
            T itemA, itemB;
            var selectedItem = model.GetValue(a, 0);
            if (selectedItem is T a1) {
                itemA = a1;
            }
            else {
                return 0;
            }

            selectedItem = model.GetValue(b, 0);
            if (selectedItem is T t) {
                itemB = t;
            }
            else {
                return 0;
            }

            this.comparer.Filter = this.filter;
            return this.comparer.Compare(itemA, itemB);
        }

        void RenderText(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            T sample;
            var selectedItem = model.GetValue(iter, 0);
            if (selectedItem is T t) {
                sample = t;
            }
            else {
                return;
            }

            if (!(cell is CellRendererText cellRenderText)) {
                return;
            }

            cellRenderText.Text = this.converter(sample);
        }

        /// <summary>
        /// Rows for which converterShowIcon returns false get an empty IconName, which clears the
        /// icon.
        /// </summary>
        void RenderImage(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            T sample;
            var selectedItem = model.GetValue(iter, 0);
            if (selectedItem is T t) {
                sample = t;
            }
            else {
                return;
            }

            if (!(cell is CellRendererPixbuf cellRenderText)) {
                return;
            }

            if (!converterShowIcon(sample)) {
                cellRenderText.IconName = string.Empty;
                return;
            }

            if (treeView.Selection.IterIsSelected(iter)) {
                cellRenderText.Icon = (GLib.IIcon)image1.Pixbuf;
            }
            else {
                cellRenderText.Icon = (GLib.IIcon)selectedImage.Pixbuf;
            }
        }

        /// <summary>
        /// Add inserts the new items at consecutive positions from NewStartingIndex; for example,
        /// two items at index 3 become rows 3 and 4. Reset only clears the ListStore, because the
        /// source is empty after a clear. Replace and Move fall through without changing the store.
        /// </summary>
        private void HandleSourceCollectionChanged(
            Object? sender,
            NotifyCollectionChangedEventArgs args)
        {
            this.ignoreSourceChanges = true;
            switch (args.Action) {
                case NotifyCollectionChangedAction.Add:
                    var index = args.NewStartingIndex;
                    foreach (T newItem in args.NewItems) {
                        InsertItemIntoCollection(newItem, index);
                        index++;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.listStore.Clear();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T removedItem in args.OldItems) {
                        RemoveEntryFromCollection(removedItem);
                    }
                    break;

            }
            this.ignoreSourceChanges = false;
        }

        /// <summary>
        /// Refilter runs FilterEntries again for every row; the view then scrolls back to the top
        /// once it is realized.
        /// </summary>
        void RefilterStore()
        {
            this.ignoreRefiltering = true;
            this.filteredStore.Refilter();
            if (treeView.IsRealized) {
                treeView.ScrollToPoint(0, 0);
            }

            this.ignoreRefiltering = false;
        }

        /// <summary>
        /// Copies the source in its current order, so ListStore positions match source indexes,
        /// which the Add handling relies on.
        /// </summary>
        void ResetStore()
        {
            this.listStore.Clear();
            var index = 0;

            foreach (T item in this.sourceCollection) {
                InsertItemIntoCollection(item, index);
                ++index;
            }
        }

        void InsertItemIntoCollection(T item, Int32 index)
        {
            listStore.InsertWithValues(index, item);
        }

        void RemoveEntryFromCollection(T entry)
        {
            this.ignoreRemoveEvents = true;
            if (TryFindIter(this.listStore, entry, out var iter)) {
                this.listStore.Remove(ref iter);
            }
            this.ignoreRemoveEvents = false;
        }

        /// <summary>
        /// The == comparison on object values tests reference identity, so a distinct but equal
        /// instance is not found. Returns false on an empty model.
        /// </summary>
        bool TryFindIter(ITreeModel model, T value, out TreeIter foundIter)
        {
            if (!model.GetIterFirst(out foundIter)) {
                return false;
            }

            do {
                if (model.GetValue(foundIter, 0) == (object)value) {
                    return true;
                }
            }
            while (model.IterNext(ref foundIter));

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Defines a "disabled" substitution variable with GTK-version-keyed values for the CSS
        /// engine. The provider is kept in disposables so it lives as long as the control.
        /// </summary>
        void SetupTheme()
        {
            VariableSubstitutionEngine engine = new VariableSubstitutionEngine();
            engine.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled"),
            });

            var helper = new ThemeCssProvider(resourceString, engine);
            helper.ThemeWidget(this.treeView, "tree_view_cell_renderer");
            disposables.Add(helper);
        }
    }
}
