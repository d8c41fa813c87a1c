/*
 * Shows the analog output filter choice as a label over two buttons, one for each filter resource
 * id. It has no separate binding step: localization and the visibility binding are set up inside
 * CreateControls, and Invalidate on the view model runs only after them. ViewModel.Available shows
 * or hides the whole grid, not just the buttons.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab;

public class SignalGeneratorFilterEnabledView : Grid
{
    private const string OffRadioButtonResourceId = "SigGen.AnalogOutputFilter.None";
    private const string OnRadioButtonResourceId = "SigGen.AnalogOutputFilter.50MHz";
    private const string LabelResourceId = "SigGen.AnalogOutputFilterLabel";

    private readonly SignalGeneratorFilterEnabledViewModel ViewModel;
    private readonly CompositeDisposable Disposables = new();

    public SignalGeneratorFilterEnabledView(SignalGeneratorFilterEnabledViewModel vm)
    {
        ViewModel = vm;
        CreateControls();
        ViewModel.Invalidate();
    }

    private void CreateControls()
    {
        var EnabledLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };
        // The localization handle is kept in Disposables, so disposing the view ends it.
        Disposables.Add(EnabledLabel.Localize(LabelResourceId));

        // The provider is disposable and owned by this view, so it is added to Disposables next to
        // the widgets it themes.
        var EnabledLabelThemedCssProvider = new ThemedCssProvider();
        Disposables.Add(EnabledLabelThemedCssProvider);
        EnabledLabelThemedCssProvider.ThemeWidget(EnabledLabel);

        var radiobuttongroup = new ButtonPanel<SignalGeneratorFilterEnabledViewModel>(ViewModel)
        {
            Halign = Align.Start,
            HeightRequest = 22,
            WidthRequest = 128,
            ColumnHomogeneous = true
        };
        Disposables.Add(radiobuttongroup);
        radiobuttongroup.CreateButton(ViewModel.Off, vm => vm.IsOff, OffRadioButtonResourceId, -1, true, false, -1, -1, false, true).HeightRequest = 22;
        radiobuttongroup.CreateButton(ViewModel.On, vm => vm.IsOn, OnRadioButtonResourceId, -1, false, true, -1, -1, false, true).HeightRequest = 22;

        // This is the extension method written as a static call. Its target is the view itself, so
        // Available hides or shows the label and the buttons together.
        Disposables.Add(WidgetBindingSpecExtensions.AttachPropertyUp
        (
            this,
            ViewModel,
            () => Visible,
            () => ViewModel.Available
        ));

        Attach(EnabledLabel, 0, 0, 3, 1);
        Attach(radiobuttongroup, 0, 1, 2, 1);
    }

    /// <summary>
    /// Only the managed path, with disposing set to true, releases the collected disposables. The
    /// base Dispose is called either way.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
