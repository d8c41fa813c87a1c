/*
 * Hosts a utility viewport grid view model in a GTK grid that fills its space in both directions.
 * Its single cell holds the view that the view locator builds for the model's ViewportGrid. That
 * child view goes into a composite disposable, so disposing this grid also disposes it. The
 * constructor calls Invalidate on the view model only after the child view has been attached.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using GarraRioViews;

namespace GarraRio.GTK.Viewports.Grids;

/// <summary>
/// A grid that hosts the view of the viewport grid belonging to a utility viewport grid view model.
/// </summary>
public class UtilityViewportGridView : Grid
{
    private readonly UtilityViewportGridViewModel _vm;
    private ViewportGridView? frame;
    private readonly IViewLocator _locator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable _disp = [];

    public UtilityViewportGridView(UtilityViewportGridViewModel vm)
    {
        _vm = vm;
        InitializeComponents();
        _vm.Invalidate();
    }

    private void InitializeComponents()
    {
        Hexpand = true;
        Vexpand = true;
        Halign = Align.Fill;
        Valign = Align.Fill;

        frame = _locator.CreateView(_vm.ViewportGrid.GetType(), new object?[] { _vm.ViewportGrid }) as ViewportGridView;
        _disp.Add(frame!);
        Attach(frame!, 0, 0, 1, 1);
    }

    protected override void Dispose(bool disposing)
    {
        // The hosted view is disposed only on an explicit dispose, before the base grid is
        // disposed.
        if (disposing) _disp.Dispose();
        base.Dispose(disposing);
    }
}
