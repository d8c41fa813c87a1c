/*
 * Builds the channel-coupling option: a localized title label above a horizontal row of coupling
 * choices bound to the view model's Coupling and CouplingChoices. Widgets are created before
 * Localize, which binds IsAvailable to showing or hiding the whole grid, and Invalidate runs last.
 * The choice row, theme provider and bindings are collected in _disposables so that Dispose
 * releases them together.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.ChannelOptions;
public class ChannelCouplingOptionView : Grid
{
    readonly ChannelCouplingOptionViewModel _vm;
    readonly CompositeDisposable _disposables = new();

    Label _titleLbl;
    MultiStateListRow<ChannelCouplingOptionViewModel> _couplingMultReg;

    public ChannelCouplingOptionView(ChannelCouplingOptionViewModel vm, int labelAndButtonGapAdjustmentInPixels)
    {
        _vm = vm;
        BuildInterface(labelAndButtonGapAdjustmentInPixels);
        Localize();
        _vm.Invalidate();
    }

    void BuildInterface(int labelAndButtonGapAdjustmentInPixels)
    {
        Hexpand = true;
        Vexpand = false;
        Halign = Align.Fill;
        Valign = Align.Start;

        _titleLbl = new()
        {
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.End,
            HeightRequest = 15
        };

        // With NoShowAll set, a ShowAll call from a parent does not reach this grid or its
        // children. Visibility is then left to the explicit Show and Hide calls driven by
        // IsAvailable.
        NoShowAll = true;

        // Button options
        _couplingMultReg = new(
            _vm,
            vm => vm.Coupling,
            vm => vm.CouplingChoices,
            "Toolbars.ChannelCoupling{0}Text",
            orientation: MultiStateListOrientation.Horizontal,
            automaticallyFill: true,
            widthInChildren: 3
        )
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            RowHeight = 22,
            MarginTop = 5 + labelAndButtonGapAdjustmentInPixels
        };
        // MarginTop above is 5 plus the caller's adjustment, so an adjustment of 3 gives an
        // 8-pixel gap below the title.
        _disposables.Add(_couplingMultReg);

        Attach(_titleLbl, 0, 0, 1, 1);
        Attach(_couplingMultReg, 0, 1, 1, 1);
        // NoShowAll stops recursive showing, so the title label is shown explicitly here.
        _titleLbl.ShowAll();
        ApplyTheme();
    }

    void ApplyTheme()
    {
        var themedCssProvider = new ThemedCssProvider();
        _disposables.Add(themedCssProvider);

        themedCssProvider.ThemeWidget(
            _titleLbl,
            "velbebex_medium_font_size"
        );
    }

    void Localize()
    {
        _disposables.Add(_titleLbl.Localize("Toolbars.ChannelCouplingOptionLabel"));
        _disposables.Add(
            _vm.AttachMethodUp(() => _vm.IsAvailable, SetChannelCouplingOptionAvailable));
    }
    void SetChannelCouplingOptionAvailable(bool value)
    {
        if (value) Show(); else Hide();
    }
    protected override void Dispose(bool disposing)
    {
        // Only explicit disposal releases the collected children, while the base call always runs.
        if (disposing) _disposables.Dispose();
        base.Dispose(disposing);
    }
}
