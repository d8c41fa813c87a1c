/*
 * Shows a localized, themed title above a horizontal multi-state row that picks the group's
 * numeric format from AvailableNumericFormats into SelectedNumericFormat. Construction runs in a
 * fixed order: widgets first, then localizing the title, then theming, because the last two steps
 * act on titleLabel.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.Groups;
using static GarraRio.GTK.Controls.MultiState.MultiStateListOrientation;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRioViews;

#pragma warning disable CS8861

internal sealed class DigitalGroupNumericFormatView : Grid
{
    private readonly DigitalGroupNumericFormatViewModel numericFormatViewModel;
    private MultiStateListRow<DigitalGroupNumericFormatViewModel> numericFormatRow;
    private readonly CompositeDisposable disposables;
    private Label titleLabel;


    public DigitalGroupNumericFormatView(DigitalGroupNumericFormatViewModel viewModel)
    {
        numericFormatViewModel = viewModel;
        disposables = new CompositeDisposable();
        InitializeComponent();
        InitializeDataBindings();
        InitializeTheme();
    }


    private void InitializeComponent()
    {
        titleLabel = new Label
        {
            Valign = Align.Start,
            Halign = Align.Start,
            Hexpand = true,
            MarginBottom = 5
        };
        Attach(titleLabel, 0, 0, 1, 1);
        
        numericFormatRow = new MultiStateListRow<DigitalGroupNumericFormatViewModel>(numericFormatViewModel, vm => vm.SelectedNumericFormat, vm => vm.AvailableNumericFormats, "DigitalPorts.{0}", null, Horizontal)
        {
            Halign = Align.Fill,
            Valign = Align.Start,
            RowHeight = 22
        };
        disposables.Add(numericFormatRow);
        Attach(numericFormatRow, 0, 1, 1, 1);
    }


    private void InitializeDataBindings()
    {
        disposables.Add(titleLabel.Localize("DigitalPorts.NumericFormat"));
    }


    private void InitializeTheme()
    {
        var provider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
        provider.ThemeWidget(titleLabel);
        disposables.Add(provider);
    }
    

    /// <summary>
    /// Disposing the collection ends the title's localization subscription and releases the row and
    /// the theme provider before the base widget is torn down.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            disposables.Dispose();
        
        base.Dispose(disposing);
    }
}
