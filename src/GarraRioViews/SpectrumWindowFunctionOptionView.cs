/*
 * Builds a GTK grid for the spectrum window-function option: a localized heading above an
 * auto-complete list box that is given the view model. The grid subscribes to nothing itself, and
 * the list box does its own binding. The localization binding and the list box are kept in one
 * CompositeDisposable, which Dispose releases.
 */
namespace GarraRioViews;

using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using Velbebex.ViewModels.Spectrum.Options;

/// <summary>
/// GTK based view for window function option.
/// </summary>
internal sealed class SpectrumWindowFunctionOptionView : Grid
{
    private readonly SpectrumWindowFunctionOptionViewModel windowFunctionOption;
    private readonly CompositeDisposable disposables = new();

    private Label label;
    private AutoCompleteListBox windowFunctionAutoCompleteListBox;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumWindowFunctionOptionView"/> class.
    /// </summary>
    /// <param name="windowFunctionOption">The <see cref="SpectrumWindowFunctionOptionViewModel"/> shown by this view.</param>
    public SpectrumWindowFunctionOptionView(SpectrumWindowFunctionOptionViewModel windowFunctionOption)
    {
        this.windowFunctionOption = windowFunctionOption;

        this.Initialise();
    }

    private void Initialise()
    {
        // The list box below copies this WidthRequest, so both are 128 wide; the request must be
        // set before the list box is created.
        this.WidthRequest = 128;
        this.Halign = Align.Start;

        // Legend
        this.label = new()
        {
            HeightRequest = 15,
            Halign = Align.Start
        };

        this.disposables.Add(this.label.Localize("Spectrum.WindowFunction"));

        // Window Function Control 
        this.windowFunctionAutoCompleteListBox = new(this.windowFunctionOption, false, false, false, false){ Halign = Align.Fill, HeightRequest = 22, MarginTop = 5, WidthRequest = this.WidthRequest };
        this.disposables.Add(this.windowFunctionAutoCompleteListBox);

        // Layout
        this.Attach(this.label, 0, 0, 1, 1);
        // The heading is on row 0 and the list box is below it on row 1, in a single column.
        this.Attach(this.windowFunctionAutoCompleteListBox, 0, 1, 1, 1);

        using ThemedCssProvider cssProvider = new();
        cssProvider.ThemeWidget(this.label);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the list box and the localization binding with the view.
            this.disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
