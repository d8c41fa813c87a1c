namespace GarraRioViews;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Gtk;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using GarraRio.GTK.Controls.Windows;

/// <summary>
/// The class is a toplevel viewport view, which houses the main set of viewports.<br/>
/// Further viewport grids get added / removed in their own windows as the ViewportGrids collection changes.
/// </summary>
internal sealed class ViewportGridHost : Box
{
    private readonly MainViewportGridViewModel _vm;
    private readonly IViewLocator _viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);
    private readonly IList<ViewportGridEntry> _viewParentRelation = new List<ViewportGridEntry>();
    private Widget? _firstViewportGridView;
    private ViewportGridViewModel? m_FirstViewportGrid;
    private static readonly DockRequestRegister _windowGeometry = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<DockRequestRegister>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Initialises a new instance of the class <see cref="ViewportGridHost"/> for a given viewmodel 
    /// </summary>
    /// <param name="vm">The viewmodel controlling the viewports</param>
    public ViewportGridHost(MainViewportGridViewModel vm)
        : base(Orientation.Horizontal, 0)
    {
        _vm = vm;
        ((INotifyCollectionChanged)_vm.ViewportGrids).CollectionChanged += ViewportGrids_CollectionChanged;
    }

    /// <summary>
    /// Replace and Move are ignored, so replacing an item leaves its old view and window in place.
    /// </summary>
    private void ViewportGrids_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                // The new items are copied to a list before iterating so handlers that change the
                // collection do not disturb the loop.
                foreach (var item in e.NewItems!.OfType<ViewportGridViewModel>().ToList()) ViewportGridViewModel_Added(item);
                break;
            }
            case NotifyCollectionChangedAction.Remove or NotifyCollectionChangedAction.Reset:
            {
                // A Reset usually carries no OldItems, in which case the null-forgiving access
                // throws rather than clearing the views.
                foreach (var item in e.OldItems!.OfType<ViewportGridViewModel>().ToList()) ViewportGridViewModel_Removed(item);
                break;
            }
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
        }
    }

    private void ViewportGridViewModel_Added(ViewportGridViewModel? viewportGridViewModel)
    {
        if (viewportGridViewModel is null) return;

        // Only the first grid added while no main grid exists is shown in this box; every later
        // one gets its own window.
        if (m_FirstViewportGrid is null)
        {
            // The first viewport grid is shown inside this box
            CreateMainViewportGrid(viewportGridViewModel);
            return;
        }

        // The window we use for external views.
        var window = new ViewportGridWindow(false);

        // Default window size: 1000 pixels wide and as tall as the main grid view currently is.
        var minWidth = 1000;
        // Relies on the main grid view existing, which holds whenever the first grid is set.
        var minHeight = _firstViewportGridView!.AllocatedHeight;

        // A pending dock request supplies the size of the new window
        if (_windowGeometry.Request is not null)
        {
            // Row and Column of the pending request are used as width and height respectively.
            minWidth = _windowGeometry.Row;
            minHeight = _windowGeometry.Column;
        }

        window.Decorated = true;
        window.TypeHint = Gdk.WindowTypeHint.Normal;
        // Closing the window is routed through the view model instead of letting GTK destroy it.
        window.DeleteEvent += Window_DeleteEvent;
        window.Resize(minWidth, minHeight);

        // Create the view within the window
        var viewportGridView = _viewLocator.CreateView(viewportGridViewModel.GetType(), new object?[] { viewportGridViewModel }) as ViewportGridView;
        window.Add(viewportGridView);
        window.ShowAll();

        // The dock request is completed even when none was pending, so it cannot size a later
        // window.
        _windowGeometry.Complete();

        // Add relation between ViewModel -> View -> Window
        _viewParentRelation.Add(new ViewportGridEntry(viewportGridViewModel, viewportGridView!, window));
    }

    private void Window_DeleteEvent(object _, DeleteEventArgs args)
    {
        // Setting RetVal to true stops GTK from destroying the window; removal happens when the
        // view model drops the grid.
        args.RetVal = true;

        // The sender is compared with each stored window; a window not in the list is ignored.
        var viewParent = _viewParentRelation.FirstOrDefault(r => r.Window.Equals(_));
        viewParent?.ViewModel.CloseGrid.Execute(null);
    }

    private void CreateMainViewportGrid(ViewportGridViewModel viewportViewModel)
    {
        // Guards against replacing a main grid view that is still attached.
        if (_firstViewportGridView is not null) return;

        m_FirstViewportGrid = viewportViewModel;
        _firstViewportGridView = _viewLocator.CreateView(viewportViewModel.GetType(), new object?[] { viewportViewModel }) as Widget;
        Add(_firstViewportGridView!);
    }

    /// <summary>
    /// The main grid is disposed in place; other grids lose their window, view and list entry.
    /// </summary>
    private void ViewportGridViewModel_Removed(ViewportGridViewModel? viewportGridViewModel)
    {
        if (viewportGridViewModel is null) return;

        // Main splitter view is assigned in this grid, is not in _viewParentRelation
        if (viewportGridViewModel.Equals(m_FirstViewportGrid))
        {
            Remove(_firstViewportGridView!);
            _firstViewportGridView!.Dispose();
            _firstViewportGridView = null;
            m_FirstViewportGrid = null;
            return;
        }

        // Find the window and view pair associated with the ViewModel
        var viewParent = _viewParentRelation.FirstOrDefault(r => Equals(viewportGridViewModel, r.ViewModel));
        if (viewParent is null) return;

        // Detach events
        viewParent.Window.DeleteEvent -= Window_DeleteEvent;
        viewParent.Window.Hide();
        // The view is taken out of the window before disposing so each is disposed separately.
        viewParent.Window.Remove(viewParent.View);

        // Make sure dispose stuff is correctly handled
        viewParent.Window.Dispose();
        viewParent.View.Dispose();

        // If we get down here - release from collection
        _viewParentRelation.Remove(viewParent);
    }

    protected override void Dispose(bool disposing)
    {
        if (_viewParentRelation is not null)
        {
            // The first entry is removed each time until the list is empty, detaching and
            // disposing every window.
            while (_viewParentRelation.Count > 0)
            {
                var item = _viewParentRelation[0];
                _viewParentRelation.Remove(item);
                item.Window.DeleteEvent -= Window_DeleteEvent;
                item.Window.Dispose();
            }
        }

        _firstViewportGridView?.Dispose();
        ((INotifyCollectionChanged)_vm.ViewportGrids).CollectionChanged -= ViewportGrids_CollectionChanged;
        // The collection handler is unhooked so the view model no longer references this host.
        base.Dispose(disposing);
    }
}

/// <summary>
/// This class holds a relation between ViewModel, View and Window, used for external viewport grids
/// </summary>
/// <param name="viewModel">The viewmodel of the viewport grid</param>
/// <param name="view">The view of the viewport grid</param>
/// <param name="window">The window hosting the view</param>
internal sealed class ViewportGridEntry(ViewportGridViewModel viewModel, ViewportGridView view, ViewportGridWindow window)
{
    public ViewportGridViewModel ViewModel { get; } = viewModel;

    public ViewportGridView View { get; } = view;

    public ViewportGridWindow Window { get; } = window;
}
