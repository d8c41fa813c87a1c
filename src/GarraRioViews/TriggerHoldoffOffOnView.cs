/*
 * Shows the trigger holdoff setting as a two-button Off/On panel in a single grid cell. Each
 * button runs its own view model command and shows as active from IsOff or IsOn. The panel is
 * disposed with this view.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Triggers.Properties;
using System.Reactive.Disposables;

namespace GarraRioViews;

internal sealed class TriggerHoldoffOffOnView : Grid
{
    private readonly TriggerHoldoffOffOnViewModel viewModel;
    private readonly CompositeDisposable disposables = new();

    public TriggerHoldoffOffOnView(TriggerHoldoffOffOnViewModel vm)
    {
        viewModel = vm;

        CreateControls();

        viewModel.Invalidate();
    }

    private void CreateControls()
    {
        ButtonPanel<TriggerHoldoffOffOnViewModel> panel = new(viewModel)
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Center,
            HeightRequest = 22,
            ColumnHomogeneous = true,
        };
        disposables.Add(panel);

        // The columns are homogeneous, so the two buttons get equal widths; the boolean arguments
        // differ between the two calls, and their meaning is defined by ButtonPanel.CreateButton.
        panel.CreateButton(viewModel.OffCommand, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
        panel.CreateButton(viewModel.OnCommand, vm => vm.IsOn, "CommonTerms.On", -1, false, true, -1, -1, false, true);

        Attach(panel, 0, 0, 1, 1);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            disposables.Dispose();
        }
    }
}
