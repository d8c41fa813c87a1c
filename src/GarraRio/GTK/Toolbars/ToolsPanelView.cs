/*
 * Shows a fixed-width, focusable panel that holds one base tools view and the view-model's
 * favourite tool views in a two-column grid, with a themed divider strip above the grid. Child
 * views are built through the IoC view locator, tracked both by view-model type name and in
 * insertion order, and owned by a CompositeDisposable. Collection-changed events on
 * FilteredFavouritesList add, remove or clear children. Each add or remove rebuilds the grid in
 * reverse order and then hides the bottom children that don't fit the allocated height, which is
 * also rechecked on every size allocation.
 */
using System;
using Cairo;
using Gdk;
using Gtk;
using Velbebex.MVVM;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.Toolbars;
using GarraRio.GTK.MoreTools.ToolsPanel;
using GarraRioViews;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using Task = System.Threading.Tasks.Task;
using Thread = System.Threading.Thread;


namespace GarraRio.GTK.Toolbars;

public class ToolsPanelView : Layout
{
    private readonly ToolsPanelViewModel                            viewModel;
    /// <summary>
    /// Resolved from the IoC container by the field initializer, so it is ready before the
    /// constructor body calls Initialise.
    /// </summary>
    private readonly IViewLocator                                   viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
    /// <summary>
    /// Keyed by ChildId, the view-model's type name, so at most one child view exists per
    /// view-model type; must stay in step with toolsPanelChildrenList.
    /// </summary>
    private readonly Dictionary<string, ToolsPanelViewBase>         toolsPanelChildren = new();
    /// <summary>
    /// Keeps insertion order, which RecalculateLayout reverses for placement and SetTotalHeight
    /// uses to choose which children to hide.
    /// </summary>
    private readonly IList<ToolsPanelViewBase>                      toolsPanelChildrenList = new List<ToolsPanelViewBase>();
    /// <summary>
    /// Owns the base panel and every child view; removing a view from it disposes that view.
    /// </summary>
    private readonly CompositeDisposable                            disposables = new();

    private          MoreToolsToolsPanelView                        toolsPanelBase;
    private          Box                                            dividerContainer;
    private          Box                                            dividerDarkener;
    private          Grid                                           gridContainer;

                     /// <summary>
                     /// Starts at 1 because row 0 always holds the base panel.
                     /// </summary>
                     int                                            rowCount = 1;
                     int                                            rowDrawnIndexHeight = BaseRowHeight;

    private event     System.Action                                 rowCountChanged;
    public ToolsPanelView(ToolsPanelViewModel vm) : base(null, null)
    {
        // load the UI
        viewModel = vm;
        // Initialise reads the current favourites before the handler is subscribed, so items that
        // Invalidate adds again are skipped by the type-name check in AddToolsPanelChild.
        Initialise();
        InitialiseEvents();

        // this will create the favourite tools and the base tools
        viewModel.Invalidate();
    }

    private void Initialise()
    {
        // VERY IMPORTANT. without this the layout will be entirely unclickable
        // why does adding a Put child not automagically do this? no idea.
        CanFocus           = true;
        Vexpand                = false;
        Valign                 = Align.Start;

        Width                  = 138u;
        
        MarginLeft             = 10;
        
        // HeightMinRows is the minimum requested height; SetTotalHeight later hides children
        // rather than growing past the allocation.
        HeightRequest          = HeightMinRows;

        var parentContainer    = new VBox();
        // this is where all the tools panels will live. In grid format
        gridContainer          = new Grid
        {
            ColumnHomogeneous      = true,
            ColumnSpacing          = 10,
            Halign = Align.Start,
            Valign = Align.Start
        };

        toolsPanelBase         = viewLocator.CreateView(viewModel.MoreToolsToolsPanelViewModel.GetType(), viewModel.MoreToolsToolsPanelViewModel) as MoreToolsToolsPanelView;
        disposables.Add(toolsPanelBase);
        
        dividerContainer = new Box(Orientation.Horizontal, 0){Halign = Align.Fill};
        // The base panel takes cell (0,0), so favourite children are placed from grid position 1
        // onward.
        gridContainer.Attach(toolsPanelBase, 0, 0, 1, 1);
        // Spans both columns of row 0, overlapping the base panel's cell.
        gridContainer.Attach(dividerContainer, 0, 0, 2, 1);

        foreach (var toolsPanelViewModel in viewModel.FilteredFavouritesList)
        {
            AddToolsPanelChild(toolsPanelViewModel);
        }

        dividerDarkener        = new Box(Orientation.Horizontal, 0){Halign = Align.Fill, Hexpand = true, HeightRequest = 5};
        parentContainer.PackStart(dividerDarkener , false, false, 0);
        parentContainer.PackEnd(gridContainer , true, true, 0);
        
        Put(parentContainer, 0, 0);
        DividerTheme();
    }

    public int InternalHeight
    {
        get
        {
            toolsPanelBase.GetPreferredHeight(out int rawHeight, out int _);
            // ColumnSpacing acts as the column count here. With rawHeight 52 and 3 children: 3/2+1
            // = 2 rows, 2*52+5 = 109.
            return rawHeight * (toolsPanelChildrenList.Count / ColumnSpacing + 1) + HeightDividerOffset;
        }
    }

    /// <summary>
    /// Works out from BaseRowHeight whether all rows fit in the allocation; if not, it hides
    /// children from the start of the insertion-ordered list, which sit in the lowest grid rows.
    /// </summary>
    private void SetTotalHeight(Gdk.Rectangle allocation)
    {
        var totalHeight = (toolsPanelChildrenList.Count / ColumnSpacing + 1) * BaseRowHeight;
        var height = allocation.Height;
        
        if (totalHeight < height)
        {
            foreach (var child in toolsPanelChildrenList)
            {
                child.Visible = true;
            }

            return;
        }

        // Example: 5 children give (5/2+1)*52 = 156; with height 100, maxRows = 56/52+1 = 2 and
        // Take(4) hides four, leaving one shown. A height equal to totalHeight also takes this
        // branch, with maxRows 1.
        var maxRows = (totalHeight - height) / BaseRowHeight  + 1;
        
        // With an even count one fewer child is hidden; for 4 children and maxRows 2, Take(3).
        var toBeHidden = toolsPanelChildrenList.Take(maxRows * ColumnSpacing - (toolsPanelChildrenList.Count % ColumnSpacing == 0 ? 1 : 0)).ToArray();

        foreach (var child in toBeHidden)
        {
            child.Visible = false;
        }
        
        foreach (var child in toolsPanelChildrenList.Except(toBeHidden))
        {
            child.Visible = true;
        }
    }

    /// <summary>
    /// Maps a linear position to two columns: position 3 gives x = 1, y = 1. The row count only
    /// grows here; callers reset it first when it must shrink.
    /// </summary>
    private void AddRow(ToolsPanelViewBase childView, int position)
    {
        var x = position % ColumnSpacing;
        var y = position / ColumnSpacing;

       
        GetRowCount = Math.Max(y + 1, GetRowCount);
        gridContainer.Attach(childView, x, y, 1, 1);
        childView.ShowAll();
    }
    
    private void DividerTheme()
    {
        var theme = new ThemeCssProvider(_MoreToolsToolsPanelTheme, null);
        // Applies the CSS below to the strip above the grid, giving it a 1px top border in the
        // defined divider colour.
        theme.ThemeWidget(dividerDarkener, "toolspanel_divider", false);
    }

    private void InitialiseEvents()
    {
        viewModel.FilteredFavouritesList.CollectionChanged += FilteredFavouritesListOnCollectionChanged;
    }

    private void FilteredFavouritesListOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add, Remove and Reset are handled; Replace and Move events leave the grid
        // unchanged.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (MoreToolsViewModelBase added in e.NewItems)
                {
                    AddToolsPanelChild(added);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (MoreToolsViewModelBase removed in e.OldItems)
                {
                    RemoveToolsPanelChild(removed);
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                Reset();
                break;
        }
    }

    private void AddToolsPanelChild(MoreToolsViewModelBase toAdd)
    {
        var id = ChildId(toAdd);
        if (id == null)
        {
            return;
        }
        
        if(toolsPanelChildren.ContainsKey(id)) return;
        
        var childView = viewLocator.CreateView(toAdd.GetType(), toAdd) as ToolsPanelViewBase;
        toolsPanelChildren.Add(id, childView);
        toolsPanelChildrenList.Add(childView);
        disposables.Add(childView);
        RecalculateLayout();
    }

    /// <summary>
    /// The newest child lands at position 1, beside the base panel, and older ones move down.
    /// Children are detached before being reattached, and visibility is recomputed afterwards so
    /// that it overrides the ShowAll in AddRow.
    /// </summary>
    private void RecalculateLayout()
    {
        var reversedList = toolsPanelChildrenList.Reverse().ToList();
        for (var i = 0; i < toolsPanelChildrenList.Count; i++)
        {
            ToolsPanelViewBase childView = reversedList[i];

            if (gridContainer.Children.Contains(childView))
            {
                gridContainer.Remove(childView);
            }
            AddRow(childView, i+1);
        }
        SetTotalHeight(Allocation);
    }

    private void RemoveToolsPanelChild(MoreToolsViewModelBase toRemove)
    {
        var id = ChildId(toRemove);
        if(!toolsPanelChildren.ContainsKey(id)) return;
        
        var childView = toolsPanelChildren[id];
        gridContainer.Remove(childView);
        toolsPanelChildrenList.Remove(childView);
        // Dropped to 1 before relayout so AddRow can shrink the count back to what the remaining
        // children need.
        GetRowCount = 1;
        RecalculateLayout();
        toolsPanelChildren.Remove(id);
        // CompositeDisposable.Remove also disposes the view it removes.
        disposables.Remove(childView);
    }

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
        // Focus is taken on release; this relies on CanFocus being set in Initialise.
        HasFocus = true;
        return base.OnButtonReleaseEvent(evnt);
    }

    private void Reset()
    {
        // Also raises RowCountChanged when the count was not already 0. No relayout runs, and the
        // base panel stays attached.
        GetRowCount = 0;
        foreach (ToolsPanelViewBase childView in toolsPanelChildrenList)
        {
            if (gridContainer.Children.Contains(childView))
            {
                gridContainer.Remove(childView);
            }
            disposables.Remove(childView);
        }
        toolsPanelChildrenList.Clear();
        toolsPanelChildren.Clear();
    }

    private static string ChildId(MoreToolsViewModelBase toAdd)
    {
        // Two view-models of the same type map to the same id, so the second is never shown.
        return toAdd.GetType().Name;
    }

    public int GetRowCount
    {
        get => rowCount;
        private set
        {
            // RowCountChanged fires only when the value actually changes.
            if (rowCount == value)
            {
                return;
            }
            rowCount = value;
            rowCountChanged?.Invoke();
        }
    }

    public int GetRowHeight
    {
        get => rowDrawnIndexHeight;
        private set => rowDrawnIndexHeight = value;
    }

    public int GetDividerOffset => HeightDividerOffset;

    public event System.Action RowCountChanged
    {
        add => rowCountChanged += value;
        remove => rowCountChanged -= value;
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // Visibility is updated before the base allocation so hidden children are not laid out in
        // this pass.
        SetTotalHeight(allocation);
        base.OnSizeAllocated(allocation);
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            viewModel.FilteredFavouritesList.CollectionChanged -= FilteredFavouritesListOnCollectionChanged;
            // Disposes the base panel and any child views still held.
            disposables.Dispose();
        }
        
        base.Dispose(disposing);
    }
    
    private const int                                    HeightMinRows = 70;
    private const int                                    BaseRowHeight = 52;
    private const int                                    HeightDividerOffset = 5;
    /// <summary>
    /// Used as the grid's column count in every position and height calculation, not as pixel
    /// spacing.
    /// </summary>
    private const int                                    ColumnSpacing = 2;
    
    
    /// <summary>
    /// CSS that defines a divider colour from a placeholder token and gives the toolspanel_divider
    /// class a 1px solid top border in that colour.
    /// </summary>
    private const string                                 _MoreToolsToolsPanelTheme = "\r\n@define-color toolspanel_divider_color {{SeparatorColor}};\r\n\r\n.toolspanel_divider {\r\n  border-top: 1px solid @toolspanel_divider_color;\r\n}\r\n";
}
