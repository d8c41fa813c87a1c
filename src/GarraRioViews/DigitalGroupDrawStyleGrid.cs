/*
 * Lays out a two-row grid for choosing a digital group's draw style. A localized, themed title
 * sits above a horizontal multi-state row bound to SelectedDrawStyle and AvailableDrawStyles. The
 * constructor builds the widgets first, then binds the title text, then applies the theme, because
 * both later steps act on titleLabel.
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

internal sealed class DigitalGroupDrawStyleGrid : Grid
{
    private readonly DigitalGroupDrawStyleViewModel drawStyleViewModel;
    private MultiStateListRow<DigitalGroupDrawStyleViewModel> drawStyleRow;
    /// <summary>
    /// Owns the row, the title's localization subscription and the theme provider, so one Dispose
    /// releases all three.
    /// </summary>
    private readonly CompositeDisposable disposables;
    private Label titleLabel;


    public DigitalGroupDrawStyleGrid(DigitalGroupDrawStyleViewModel viewModel)
    {
        drawStyleViewModel = viewModel;
        disposables = new CompositeDisposable();
        InitializeComponent();
        InitializeDataBindings();
        InitializeTheme();
    }


    private void InitializeComponent()
    {
        Valign = Align.Start;
        Vexpand = false;
        titleLabel = new Label
        {
            Halign = Align.Start,
            MarginBottom = 5
        };
        Attach(titleLabel, 0, 0, 1, 1);

        drawStyleRow = new MultiStateListRow<DigitalGroupDrawStyleViewModel>(drawStyleViewModel, vm => vm.SelectedDrawStyle, vm => vm.AvailableDrawStyles, "DigitalPorts.{0}", null, Horizontal)
        {
            Halign = Align.Fill,
            Valign = Align.Start,
            RowHeight = 22
        };
        disposables.Add(drawStyleRow);
        Attach(drawStyleRow, 0, 1, 1, 1);
    }


    private void InitializeDataBindings()
    {
        disposables.Add(titleLabel.Localize("DigitalPorts.DisplayStyle"));
    }


    private void InitializeTheme()
    {
        var provider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
        provider.ThemeWidget(titleLabel);
        disposables.Add(provider);
    }
    

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            disposables.Dispose();
        
        base.Dispose(disposing);
    }
}
