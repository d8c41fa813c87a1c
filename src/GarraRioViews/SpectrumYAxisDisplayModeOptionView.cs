/*
 * Builds a GTK grid for the spectrum Y-axis display mode option. The first row holds a localized
 * heading and a context help button side by side. The second row has a horizontal multi-state
 * selector that binds CurrentDisplayMode to AvailableDisplayModeCollection. The help button, the
 * selector and the localization binding go into one CompositeDisposable that Dispose releases, and
 * the view model is invalidated once the controls exist.
 */
namespace GarraRioViews;

using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using Velbebex.ViewModels.Spectrum.Options;
using MultiState = GarraRio.GTK.Controls.MultiState;

/// <summary>
/// GTK view for the Y axis display mode option.
/// </summary>
internal sealed class SpectrumYAxisDisplayModeOptionView : Grid
{
    private readonly SpectrumYAxisDisplayModeOptionViewModel yAxisOption;
    private readonly CompositeDisposable disposables = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumYAxisDisplayModeOptionView"/> class.
    /// </summary>
    /// <param name="yAxisOption">The Y axis option.</param>
    public SpectrumYAxisDisplayModeOptionView(SpectrumYAxisDisplayModeOptionViewModel yAxisOption)
    {
        this.yAxisOption = yAxisOption;

        this.Initialise();

        // Called after Initialise, so the selector is already bound.
        this.yAxisOption.Invalidate();
    }

    private void Initialise()
    {
        this.Halign = Align.Fill;
        this.Hexpand = true;

        Label label = new()
        {
            Halign = Align.Start,
            Xalign = 0.0f,
            HeightRequest = 15
        };

        this.disposables.Add(label.Localize("Spectrum.YAxisDisplayMode"));

        ContextHelpButton contextHelpButton = new ("Spectrum.YAxisDisplayModeInfo") { Halign = Align.Start };
        this.disposables.Add(contextHelpButton);

        // The heading and help button sit in a box 8 pixels apart, neither expanding nor filling,
        // so the button stays right after the text.
        HBox box = new (false, 8);
        box.PackStart(label, false, false, 0);
        box.PackStart(contextHelpButton, false, false, 0);

        this.Attach(box, 0, 0, 1, 1);

        // Compared with the two scale rows, this one passes 3 instead of 2 and one more trailing
        // false.
        MultiState.MultiStateListRow<SpectrumYAxisDisplayModeOptionViewModel> row = new (
            this.yAxisOption,
            vm => vm.CurrentDisplayMode,
            vm => vm.AvailableDisplayModeCollection,
            "Spectrum.{0}",
            null,
            MultiState.MultiStateListOrientation.Horizontal,
            null,
            true,
            3,
            -1,
            -1,
            true,
            false
            ){ HeightRequest = 22, Halign = Align.Fill, Hexpand = true, Valign = Align.Start, Vexpand = false, MarginTop = 5 };

        this.disposables.Add(row);

        // The selector spans two columns, while the heading box spans one.
        this.Attach(row, 0, 1, 2, 1);

        using ThemedCssProvider cssProvider = new ();
        cssProvider.ThemeWidget(label);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
