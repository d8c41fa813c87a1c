/*
 * Builds a GTK grid for the spectrum X-axis scale option: a localized heading over a horizontal
 * multi-state row that binds CurrentScaleOption to the choices in ScaleOptionsCollection. The row
 * works with the view model directly. This view only lays the row out, owns it through a
 * CompositeDisposable, and calls Invalidate once construction is done.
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
/// GTK view for the X axis scale option.
/// </summary>
internal sealed class SpectrumXAxisScaleOptionView : Grid
{
    private readonly SpectrumXAxisScaleOptionViewModel xAxisOption;
    private readonly CompositeDisposable disposables = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumXAxisScaleOptionView"/> class.
    /// </summary>
    /// <param name="xAxisOption">The x axis option.</param>
    public SpectrumXAxisScaleOptionView(SpectrumXAxisScaleOptionViewModel xAxisOption)
    {
        this.xAxisOption = xAxisOption;

        this.Initialise();

        // Invalidate runs after Initialise, when the row bound to the view model already exists.
        this.xAxisOption.Invalidate();
    }

    private void Initialise()
    {
        this.Halign = Align.Fill;
        this.Hexpand = true;

        Label label = new()
        {
            Halign = Align.Fill,
            Xalign = 0.0f,
            HeightRequest = 15,
            MarginBottom = 5
        };

        this.disposables.Add(label.Localize("Spectrum.XAxisScale"));

        this.Attach(label, 0, 0, 1, 1);

        // The "Spectrum.{0}" pattern here takes the place of the null passed by the
        // logarithmic-unit row.
        MultiState.MultiStateListRow<SpectrumXAxisScaleOptionViewModel> row = new (
            this.xAxisOption,
            vm => vm.CurrentScaleOption,
            vm => vm.ScaleOptionsCollection,
            "Spectrum.{0}",
            null,
            MultiState.MultiStateListOrientation.Horizontal,
            null,
            true,
            2,
            -1,
            -1,
            true )
        {
            HeightRequest = 22,
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            Vexpand = false
        };

        this.disposables.Add(row);

        this.Attach(row, 0, 1, 1, 1);

        using ThemedCssProvider cssProvider = new ();
        // The theming provider is disposed by its using declaration as soon as the heading is
        // themed.
        cssProvider.ThemeWidget(label);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing the collection releases the row and the heading binding before the base
            // widget.
            this.disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
