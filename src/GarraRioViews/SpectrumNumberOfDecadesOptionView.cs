/*
 * Builds a two-row GTK grid for the spectrum number-of-decades option: a localized heading above a
 * plus/minus group that wraps a label showing the count. The group's buttons run the view model's
 * decrease and increase commands directly. The view itself only listens for DecadesNumber and
 * IsEnabled changes, updating the label text and the group's sensitivity. Everything it creates is
 * collected in one CompositeDisposable that Dispose releases.
 */
namespace GarraRioViews;

using System.Linq.Expressions;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;

/// <summary>
/// GTK view for the number of decades option.
/// </summary>
internal sealed class SpectrumNumberOfDecadesOptionView : Grid
{
    private readonly SpectrumNumberOfDecadesOptionViewModel decadesOption;
    private readonly CompositeDisposable disposable = new();

    private PlusMinusGroup numberOfDecadesPlusMinusGroup;
    private Label numberOfDecadesLabel;

    public SpectrumNumberOfDecadesOptionView(SpectrumNumberOfDecadesOptionViewModel decadesOption)
    {
        this.decadesOption = decadesOption;

        // Initialise must run first, because AttachToViewModel writes to the label and group it
        // creates.
        this.Initialise();
        this.AttachToViewModel();
    }

    private void Initialise()
    {
        this.Halign = Align.Fill;
        this.Hexpand = false;
        this.Valign = Align.Start;
        this.Vexpand = false;

        // Legend
        Label label = new()
        {
            Halign = Align.Fill,
            HeightRequest = 15,
            MarginBottom = 5,
            Xalign = 0.0f
        };

        this.disposable.Add(label.Localize("Spectrum.NumberOfDecades"));

        this.Attach(label, 0, 0, 1, 1);

        // Number of decades control
        this.numberOfDecadesLabel = new() { Halign = Align.Fill, Hexpand = false, Valign = Align.Center, Vexpand = false, Xalign = 0.5f };
        // The count label is the group's centre content, so the number shows between the two
        // buttons.
        this.numberOfDecadesPlusMinusGroup = new(this.numberOfDecadesLabel, this.decadesOption.DecreaseCommand, this.decadesOption.IncreaseCommand, 16, 11, false, true) { Halign = Align.Fill, Hexpand = true, Valign = Align.Start, Vexpand = false, HeightRequest= 22 };

        this.disposable.Add(this.numberOfDecadesPlusMinusGroup);
        this.Attach(this.numberOfDecadesPlusMinusGroup, 0, 1, 1, 1);

        using ThemedCssProvider cssProvider = new();
        cssProvider.ThemeWidget(label);
    }

    private void AttachToViewModel()
    {
        this.disposable.Add(this.decadesOption.AttachMethodUp(() => this.decadesOption.DecadesNumber, this.OnDecadesNumberChanged));
        this.disposable.Add(this.decadesOption.AttachMethodUp(() => this.decadesOption.IsEnabled, this.OnIsEnabledChanged));

        // Current values are applied directly here because the constructor calls no Invalidate;
        // for example, a DecadesNumber of 4 shows "4" at once.
        this.numberOfDecadesLabel.Text = this.decadesOption.DecadesNumber.ToString();
        SensitivityExtensions.SetVisibility(this.numberOfDecadesPlusMinusGroup, this.decadesOption.IsEnabled);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing also removes both change handlers before the base widget goes away.
            this.disposable.Dispose();
        }

        base.Dispose(disposing);
    }

    private void OnDecadesNumberChanged(int decades) => this.numberOfDecadesLabel.Text = decades.ToString();

    private void OnIsEnabledChanged(bool isEnabled) => SensitivityExtensions.SetVisibility(this.numberOfDecadesPlusMinusGroup, isEnabled);
}
