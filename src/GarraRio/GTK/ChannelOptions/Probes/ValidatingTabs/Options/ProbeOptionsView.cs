/*
 * Lays out the probe options tab as a vertical stack, each child view resolved from its view model
 * through the view locator. The children are packed in the order BindWidgets calls its helpers:
 * coupling, then alternative bandwidth filters, then an auto-range Off/On pair, then software
 * filter buttons, then the low cutoff control. Section labels come from CreateTopLabel and receive
 * the medium font theme only after they exist. Every widget, wrapper grid, binding and theme
 * provider is added to one CompositeDisposable, which Dispose releases.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;


namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Options;

public class ProbeOptionsView : VBox {
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly ProbeOptionsViewModel viewModel;
    private Label lblLowCutoff;
    private Label lblSoftwareFilters;
    private Label autorangeLabel;
    private Widget alternativeBandwidthFiltersView;
    private Widget couplingView;
    private Widget lowCutoffView;
    private ButtonPanel<ProbeOptionsViewModel> radioGroup;
    private Button btnAutorangeOff;
    private Button btnAutorangeActive;
    private Grid softwareFilterGrid;
    private readonly CompositeDisposable disposables = [];

    public ProbeOptionsView(ProbeOptionsViewModel viewModel) {
        this.viewModel = viewModel;
        BuildInterface();
        this.viewModel.Invalidate();
    }

    private void BuildInterface() {
        MarginLeft = 10;
        MarginRight = 10;
        MarginBottom = 10;
        // BindWidgets has to run first because it creates the labels that ImplementBindings
        // themes.
        BindWidgets();
        ImplementBindings();
    }

    private void ImplementBindings() {
        var themedCssProvider = new ThemedCssProvider();
        disposables.Add(themedCssProvider);
        themedCssProvider.ThemeWidget(lblLowCutoff, "velbebex_medium_font_size");
        themedCssProvider.ThemeWidget(lblSoftwareFilters, "velbebex_medium_font_size");
        themedCssProvider.ThemeWidget(autorangeLabel, "velbebex_medium_font_size");
    }

    /// <summary>
    /// Places a widget on a one-row grid of equal-width columns, where the empty box spanning
    /// offsetLeft columns sets the column count. With offsetLeft 6 and width 3, the widget gets
    /// half the row; with width 2, it gets a third. The widget is also registered for disposal. The
    /// grid is added to container only when one is passed.
    /// </summary>
    private Grid WrapIntoGrid(Widget widget, int offsetLeft, int left, int width, Container? container = null) {
        disposables.Add(widget);
        var wrapper = new Grid() {
            ColumnHomogeneous = true,
            RowHomogeneous = true,
        };
        disposables.Add(wrapper);
        var left1 = new Box(Orientation.Horizontal, 0);
        wrapper.Attach(left1, 0, 0, offsetLeft, 1);
        wrapper.Attach(widget, left, 0, width, 1);
        container?.Add(wrapper);
        return wrapper;
    }

    private void BindWidgets() {
        BindLowerViews();
        BindUpperViews();
        BindAutorangeView();
        BindLowCutoffView();
    }

    private void BindUpperViews() {
        const int disabledToggleButtonPadding = 12;
        // The view model's runtime type selects the view. The result is cast to Widget and may be
        // null, so the margin is set only when a widget came back.
        alternativeBandwidthFiltersView = viewLocator.CreateView(viewModel.BandwidthFilterOptionViewModel.GetType(), viewModel.BandwidthFilterOptionViewModel, -2) as Widget;
        if (alternativeBandwidthFiltersView != null) {
            alternativeBandwidthFiltersView.MarginTop = disabledToggleButtonPadding;
        }
        WrapIntoGrid(alternativeBandwidthFiltersView!, 3 * 2, 0, 3, this);
    }

    private void BindLowerViews() {
        const int enabledToggleButtonPadding = 7;
        couplingView = viewLocator.CreateView(viewModel.CouplingOptionViewModel.GetType(), viewModel.CouplingOptionViewModel, -2) as Widget;
        if (couplingView != null) {
            couplingView.MarginTop = enabledToggleButtonPadding;
        }
        WrapIntoGrid(couplingView!, 3 * 2, 0, 3, this);
    }

    private void BindAutorangeView() {
        // With these offsets, the label's margins work out to 15 - 3 = 12 above and 5 - 4 = 1
        // below, which keeps it close to the button row.
        autorangeLabel = CreateTopLabel(localizationKey: "Probes.AutoRange", offsetTop: -3, offsetBottom: -4);
        radioGroup = new ButtonPanel<ProbeOptionsViewModel>(viewModel) {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 22,
            MarginTop = 2,
            ColumnHomogeneous = true,
        };
        disposables.Add(radioGroup);
        // The Off and On buttons run the inactive and active commands and bind to
        // AutoRangeInactive and AutoRangeActive. Apart from their labels, they differ only in the
        // order of the two boolean flags that follow the -1.
        btnAutorangeOff = radioGroup.CreateButton(viewModel.SetAutoRangeAsInactiveCommand, vm => vm.AutoRangeInactive, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
        disposables.Add(btnAutorangeOff);
        btnAutorangeOff.HeightRequest = 22;
        btnAutorangeActive = radioGroup.CreateButton(viewModel.SetAutoRangeAsActiveCommand, vm => vm.AutoRangeActive, "CommonTerms.On", -1, false, true, -1, -1, false, true);
        disposables.Add(btnAutorangeActive);
        btnAutorangeActive.HeightRequest = 22;
        WrapIntoGrid(radioGroup, 3 * 2, 0, 2, this);
    }

    private void BindLowCutoffView() {
        lblSoftwareFilters = CreateTopLabel(localizationKey: "Probes.SoftwareFilter", offsetTop: -3, offsetBottom: -2);
        // The software filter view is cast to Grid and added straight to the stack, without a
        // wrapper grid.
        softwareFilterGrid = viewLocator.CreateView(viewModel.SoftwareFilterSelectionOptionViewModel.GetType(), viewModel.SoftwareFilterSelectionOptionViewModel) as Grid;
        disposables.Add(softwareFilterGrid);
        Add(softwareFilterGrid);
        lblLowCutoff = CreateTopLabel(localizationKey: "Probes.LowCutoff", offsetTop: -3, offsetBottom: -2);
        lowCutoffView = viewLocator.CreateView(viewModel.ProbeOptionsLowCutoffFrequencyViewModel.GetType(), viewModel.ProbeOptionsLowCutoffFrequencyViewModel) as Widget;
        disposables.Add(lowCutoffView);
        Add(lowCutoffView);
    }

    /// <summary>
    /// The top margin is 15 plus offsetTop and the bottom margin is 5 plus offsetBottom. A
    /// localization key binds the label text and registers that binding for disposal. When show is
    /// true, the label is added to this box at once, so labels appear in the order they are
    /// created.
    /// </summary>
    private Label CreateTopLabel(bool show = true, string localizationKey = null, int offsetTop = 0, int offsetBottom = 0) {
        var result = new Label() {
            HeightRequest = 15,
            Halign = Align.Start,
            MarginBottom = 5 + offsetBottom,
            MarginTop = 15 + offsetTop,
        };
        disposables.Add(result);
        if (localizationKey != null) {
            disposables.Add(result.Localize(localizationKey));
        }
        if (show) {
            base.Add(result);
        }
        return result;
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
