/*
 * Shows an on/off choice for the signal generator as a label over a pair of buttons, with a
 * wrapping warning label underneath. The constructor builds the widgets, then binds them, then
 * calls Invalidate on the view model, so that call runs only after every binding is registered.
 * CreateBindings dereferences EnabledLabel and WarningText, so it would fail if it ran before
 * CreateControls. The bindings, the button panel and the CSS provider all go into one
 * CompositeDisposable, which Dispose releases.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab;

public class SignalGeneratorEnabledView : Grid
{
    private const string LabelResourceId = "Toolbars.SignalGenerator.Enabled.Label";
    private const string OffRadioButtonResourceId = "CommonTerms.Off";
    private const string OnRadioButtonResourceId = "CommonTerms.On";
    private const string SgenVirtualDeviceWarningTextId = "SigGen.VirtualDeviceWarning";

    private readonly SignalGeneratorEnabledViewModel ViewModel;
    /// <summary>
    /// Holds every subscription and disposable helper created here, so a single Dispose(true) call
    /// ends them all.
    /// </summary>
    private readonly CompositeDisposable Disposables = new();
    private Label EnabledLabel;
    private Label? WarningText;

    public SignalGeneratorEnabledView(SignalGeneratorEnabledViewModel vm)
    {
        ViewModel = vm;
        CreateControls();
        CreateBindings();
        ViewModel.Invalidate();
    }

    private void CreateControls()
    {
        EnabledLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };

        // Sensitive gets its starting value from IsAvailable here and is then kept in step by the
        // binding added below. That binding's handle sits in Disposables, so it ends with the
        // view.
        var radiobuttongroup = new ButtonPanel<SignalGeneratorEnabledViewModel>(ViewModel)
        {
            Halign = Align.Start,
            HeightRequest = 22,
            WidthRequest = 128,
            ColumnHomogeneous = true,
            Sensitive = ViewModel.IsAvailable
        };
        Disposables.Add(radiobuttongroup);
        Disposables.Add(radiobuttongroup.AttachPropertyUp(ViewModel, () => radiobuttongroup.Sensitive, () => ViewModel.IsAvailable));
        // The Off button takes ViewModel.Off and the IsOff selector; the On button on the next
        // line takes On and IsOn in the same way.
        radiobuttongroup.CreateButton(ViewModel.Off, vm => vm.IsOff, OffRadioButtonResourceId, -1, true, false, -1, -1, false, true).HeightRequest = 22;
        radiobuttongroup.CreateButton(ViewModel.On, vm => vm.IsOn, OnRadioButtonResourceId, -1, false, true, -1, -1, false, true).HeightRequest = 22;

        // NoShowAll stops a ShowAll on a parent from revealing the warning, so its visibility
        // stays with ShowWarningText through the binding in CreateBindings.
        WarningText = new Label
        {
            Halign = Align.Start,
            Justify = Justification.Center,
            Xalign = 0.5f,
            Wrap = true,
            LineWrap = true,
            LineWrapMode = Pango.WrapMode.Word,
            HeightRequest = 15,
            MarginTop = 5,
            Visible = ViewModel.ShowWarningText,
            NoShowAll = true
        };
        var WarningTextThemedCssProvider = new ThemedCssProvider();
        Disposables.Add(WarningTextThemedCssProvider);
        WarningTextThemedCssProvider.ThemeWidget(WarningText);
        WarningTextThemedCssProvider.ThemeWidget(EnabledLabel);

        // The layout is the label in row 0 across columns 0 to 2, the buttons in row 1 across
        // columns 0 to 1, and the warning in row 2 across columns 0 to 2.
        Attach(EnabledLabel, 0, 0, 3, 1);
        Attach(radiobuttongroup, 0, 1, 2, 1);
        Attach(WarningText, 0, 2, 3, 1);
    }

    private void CreateBindings()
    {
        Disposables.Add(EnabledLabel.Localize(LabelResourceId));
        Disposables.Add(WarningText.Localize(SgenVirtualDeviceWarningTextId));
        Disposables.Add(WarningText.AttachPropertyUp
        (
            ViewModel,
            () => WarningText.Visible,
            () => ViewModel.ShowWarningText
        ));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
