/*
 * Wraps a horizontal MultiStateListRow that lets the user choose SelectedChannel from
 * AvailableChannels and places it in column 0, row 1 of the grid. The row is the only disposable
 * and is released when the view is disposed.
 */
using Gtk;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.ViewModels.DemoSignals;

namespace GarraRioViews;

#nullable enable
internal sealed class DemoSignalsChannelSelectionView : Grid
{
    private readonly DemoSignalsChannelSelectionViewModel _vm;
    private readonly CompositeDisposable _disposables = [];

    public DemoSignalsChannelSelectionView(DemoSignalsChannelSelectionViewModel vm)
    {
        _vm = vm;

        CreateComponents();
    }

    private void CreateComponents()
    {
        // The two selectors bind the chosen value and the list it is picked from.
        var control = new MultiStateListRow<DemoSignalsChannelSelectionViewModel>(_vm, vm => vm.SelectedChannel,
            vm => vm.AvailableChannels, null, null, MultiStateListOrientation.Horizontal, null, true, -1, -1, -1,
            true, true, 0)
        {
            HeightRequest = 22,
            Valign = Align.Start,
            Halign = Align.Fill,
            Vexpand = false
        };

        _disposables.Add(control);
        
        // Using row 1 leaves row 0 of the grid empty.
        Attach(control, 0, 1, 1, 1);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposables.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
