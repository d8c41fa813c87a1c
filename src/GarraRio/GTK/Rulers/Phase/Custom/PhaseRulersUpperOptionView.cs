/*
 * Shows the upper-boundary option for custom phase rulers. It uses a LabelledPlusMinusValueBox
 * bound to the view model's BoundaryValue and Range, whose minus and plus buttons run the Previous
 * and Next commands, under a localized caption. The box is built and its caption localized before
 * Invalidate is called on the view model, and it is disposed with this view.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using GarraRio.GTK.ReferenceWaveforms;

namespace GarraRio.GTK.Rulers.Phase.Custom;

public class PhaseRulersUpperOptionView : VBox
{
    private readonly PhaseRulersUpperOptionViewModel _viewModel;
    private readonly CompositeDisposable _allocatedObjectsDisposable;
    private LabelledPlusMinusValueBox<PhaseRulersUpperOptionViewModel> _upDown;

    public PhaseRulersUpperOptionView(PhaseRulersUpperOptionViewModel viewModel)
    {
        _viewModel = viewModel;
        _allocatedObjectsDisposable = new CompositeDisposable();
        Initialize();
        _viewModel.Invalidate();
    }

    private void Initialize()
    {
        InitializeGrid();
        InitializeUpDown();
        BindMethodDown();
    }

    private void InitializeUpDown()
    {
        // Not homogeneous, zero spacing, and 0 decimal places passed to the calculator entry
        // instead of the default 3.
        _upDown = new LabelledPlusMinusValueBox<PhaseRulersUpperOptionViewModel>(
            false,
            0,
            _viewModel,
            vm => vm.BoundaryValue,
            vm => vm.Range,
            _viewModel.Previous,
            _viewModel.Next,
            0);

        _allocatedObjectsDisposable.Add(_upDown);

        _upDown.CaptionLabel.MarginBottom = 5;
        _upDown.MarginTop = 10;
        _upDown.MarginLeft = 0;
        // Replaces the 100-pixel width the box sets on its group; this scaled 190-pixel width
        // matches the units entry in PhaseRulersUnitsOptionView.
        _upDown.PlusMinusGroup.WidthRequest = (int)(190 * GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.DoubleWidthScaling);
        Add(_upDown);
    }
    
    private void InitializeGrid()
    {
        Homogeneous = false;
        Valign = Align.Start;
    }

    private void BindMethodDown()
    {
        // The localization subscription is owned by the same disposable as the box, so both are
        // released together.
        _allocatedObjectsDisposable.Add(_upDown.CaptionLabel.Localize("Rulers.Upper"));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _allocatedObjectsDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
