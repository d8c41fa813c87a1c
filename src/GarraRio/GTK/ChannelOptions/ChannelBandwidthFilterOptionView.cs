/*
 * Builds a bandwidth-filter option panel: a header row with a localized title and a help button,
 * above a horizontal row of filter choices bound to the view model's BwFilter and BwFilterChoices.
 * The constructor must build the widgets before Localize, because Localize binds to _titleLbl and
 * _contextHelpButton. After that, IsAvailable shows or hides the whole grid and HasBandwidthLimit
 * toggles the help button. Every widget, provider and binding is collected in _disposables, so one
 * Dispose call releases them all.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions;

namespace GarraRio.GTK.ChannelOptions;
public class ChannelBandwidthFilterOptionView : Grid
{
    readonly ChannelBandwidthFilterOptionViewModel _vm;
    /// <summary>
    /// Owns everything created by this view and is disposed only from Dispose(true).
    /// </summary>
    readonly CompositeDisposable _disposables = new();

    Label _titleLbl;
    ContextHelpButton _contextHelpButton;
    MultiStateListRow<ChannelBandwidthFilterOptionViewModel> _bwFilterMultReg;

    public ChannelBandwidthFilterOptionView(ChannelBandwidthFilterOptionViewModel vm, int labelAndButtonGapAdjustmentInPixels)
    {
        _vm = vm;
        BuildInterface(labelAndButtonGapAdjustmentInPixels);
        Localize();
        // Runs only after the bindings from Localize are registered, so their callbacks already
        // exist when it is called.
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
            Valign = Align.Start,
            HeightRequest = 15
        };

        _contextHelpButton = new(
            "Toolbars.BandwidthLimitInfoButton",
            "IconsImages.General_InfoButton_alpha_40x40",
            ""
        );
        _disposables.Add(_contextHelpButton);

        var headerHorzBox = new HBox { Halign = Align.Start };
        _disposables.Add(headerHorzBox);
        headerHorzBox.PackStart(_titleLbl, false, false, 0);
        headerHorzBox.PackStart(_contextHelpButton, false, false, 8);

        // Button options
        _bwFilterMultReg = new(
            _vm,
            vm => vm.BwFilter,
            vm => vm.BwFilterChoices,
            "Toolbars.Bandwidth{0}Label",
            orientation: MultiStateListOrientation.Horizontal,
            automaticallyFill: true,
            widthInChildren: 3
        )
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            RowHeight = 22,
            MarginTop = 5 + labelAndButtonGapAdjustmentInPixels
        };
        // MarginTop above is 5 plus the caller's adjustment, so an adjustment of -2 leaves a
        // 3-pixel gap below the header.
        _disposables.Add(_bwFilterMultReg);

        // The header spans two columns of row 0, while the choice row sits in column 0 of row 1.
        Attach(headerHorzBox, 0, 0, 2, 1);
        Attach(_bwFilterMultReg, 0, 1, 1, 1);
        ApplyTheme();
    }

    void ApplyTheme()
    {
        var themedCssProvider = new ThemedCssProvider();
        // The provider is kept in _disposables instead of being disposed here, so it lives as long
        // as the view.
        _disposables.Add(themedCssProvider);

        themedCssProvider.ThemeWidget(
            _titleLbl,
            "velbebex_medium_font_size"
        );
    }

    void Localize()
    {
        _disposables.Add(_titleLbl.Localize("Toolbars.ChannelBandwidthQuickOptionLabel"));
        _disposables.Add(
            _vm.AttachMethodUp(() => _vm.IsAvailable, SetChannelBandwidthFilterOptionAvailable));
        _disposables.Add(
            _vm.AttachMethodUp(() => _vm.HasBandwidthLimit, SetContextButtonAvailable));
    }

    void SetChannelBandwidthFilterOptionAvailable(bool value)
    {
        // Hides the entire grid, header included, when the option is unavailable.
        if (value) Show(); else Hide();
    }
    protected override void Dispose(bool disposing)
    {
        // Managed children are released only on explicit disposal, while the base call runs in
        // both cases.
        if (disposing) _disposables.Dispose();
        base.Dispose(disposing);
    }
    void SetContextButtonAvailable(bool value)
    {
        _contextHelpButton.Visible = value;
    }
}
