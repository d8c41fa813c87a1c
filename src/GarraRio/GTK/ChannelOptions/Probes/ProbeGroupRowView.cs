/*
 * Adds an optional k-factor area beneath a probe group's expander row. When the view model carries
 * a ProbeKFactorViewModel, the view locator builds its view from that view model's type, and the
 * widget is placed in a filling box that spans all three columns of row 2. The created widget is
 * owned by this row and disposed with it.
 */
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes;
using System.Reactive.Disposables;

namespace GarraRio.GTK.ChannelOptions.Probes;

public class ProbeGroupRowView : RowExpanderView
{
    private Box mBoxKfactor;
    private readonly ProbeGroupRowViewModel mViewModel;
    private readonly IViewLocator mViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable mDisposables = [];

    public ProbeGroupRowView (ProbeGroupRowViewModel vm)
        : base (vm)
    {
        ColumnHomogeneous = true;
        Halign = Align.Fill;
        MarginBottom = 5;
        mViewModel = vm;
        Initialize ();
    }

    private void Initialize ()
    {
        if (mViewModel.ProbeKFactorViewModel == null)
            return;

        mBoxKfactor = new Box (Orientation.Horizontal, 0) {Halign = Align.Fill, Valign = Align.Fill, Vexpand = true, Hexpand = true};
        // If the located view is not a Gtk Widget, nothing is attached.
        if (mViewLocator.CreateView (mViewModel.ProbeKFactorViewModel.GetType (), [mViewModel.ProbeKFactorViewModel]) is not Widget widget)
            return;

        mDisposables.Add (widget);
        mBoxKfactor.Add (widget);
        Attach (mBoxKfactor, 0, 2, 3, 1);
    }

    protected override void Dispose (bool disposing)
    {
        if (disposing)
            mDisposables.Dispose ();
        base.Dispose (disposing);
    }
}
