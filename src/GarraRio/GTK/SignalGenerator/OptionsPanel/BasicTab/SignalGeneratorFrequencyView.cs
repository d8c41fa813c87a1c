/*
 * Shows the signal generator frequency as a calculator entry with a label above it. The entry is
 * wrapped in an EventBox so a left-button release on it can open the calculator popup. That
 * EventBox is handed to a PlusMinusGroup together with ViewModel.Previous and ViewModel.Next.
 * Bindings tie the view's visibility to Available and feed IsCalculatorEnabled through the group,
 * and Dispose releases them all at once.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab;

public class SignalGeneratorFrequencyView : Grid
{
    private const string FrequencyLabelResourceId = "SigGen.FrequencyLabel";

    private readonly SignalGeneratorFrequencyViewModel ViewModel;
    private readonly CompositeDisposable Disposables = new();
    private PlusMinusGroup PlusMinusGroup;
    private CalculatorEntry<SignalGeneratorFrequencyViewModel> FrequencyNumericEntry;
    private Label FrequencyLabel;
    /// <summary>
    /// Kept as a field so Dispose can remove the release handler that CreateControls attached to
    /// it.
    /// </summary>
    private EventBox EventBox;

    public SignalGeneratorFrequencyView(SignalGeneratorFrequencyViewModel vm)
    {
        ViewModel = vm;
        CreateControls();
        CreateBindings();
        ViewModel.Invalidate();
    }

    private void CreateControls()
    {
        FrequencyLabel = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };

        // The entry is built from the view model with the Frequency and Range selectors. It goes
        // into Disposables because this view creates and owns it.
        FrequencyNumericEntry = new CalculatorEntry<SignalGeneratorFrequencyViewModel>(ViewModel, vm => vm.Frequency, vm => vm.Range);
        Disposables.Add(FrequencyNumericEntry);

        EventBox = new EventBox
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true
        };
        EventBox.Add(FrequencyNumericEntry);
        // The handler listens for the button release, not the press. Dispose removes it again.
        EventBox.ButtonReleaseEvent += OnFrequencyNumberButtonPress;

        PlusMinusGroup = new PlusMinusGroup(EventBox, ViewModel.Previous, ViewModel.Next, UpDownGroupDimensions.ButtonWidth, 11, false, true)
        {
            HeightRequest = 22,
            Halign = Align.Start,
            WidthRequest = 128
        };
        Disposables.Add(PlusMinusGroup);

        var FrequencyLabelThemedCssProvider = new ThemedCssProvider();
        Disposables.Add(FrequencyLabelThemedCssProvider);
        FrequencyLabelThemedCssProvider.ThemeWidget(FrequencyLabel);

        FrequencyNumericEntry.StyleContext.AddClass("velbebex_medium_font_size");

        // Only the label and the group are attached to this grid; the entry reaches the screen
        // inside the EventBox given to the group.
        Attach(FrequencyLabel, 0, 0, 3, 1);
        Attach(PlusMinusGroup, 0, 1, 2, 1);
    }

    private void CreateBindings()
    {
        Disposables.Add(FrequencyLabel.Localize(FrequencyLabelResourceId));

        Disposables.Add(this.AttachPropertyUp
        (
            ViewModel,
            () => Visible,
            () => ViewModel.Available
        ));

        // Registered on PlusMinusGroup and driven by ViewModel.IsCalculatorEnabled. Its handle is
        // disposed with the rest.
        Disposables.Add(PlusMinusGroup.AttachPropertyUp
        (
            ViewModel,
            () => Sensitive,
            () => ViewModel.IsCalculatorEnabled
        ));
    }

    private void OnFrequencyNumberButtonPress(object? sender, ButtonReleaseEventArgs args)
    {
        // Button 1 is the primary mouse button in GDK, so right and middle clicks leave the popup
        // closed.
        if (args.Event.Button == 1)
        {
            FrequencyNumericEntry.ShowPopup();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The handler is removed before Disposables is released, so it is detached before the
            // entry and the group are disposed.
            EventBox.ButtonReleaseEvent -= OnFrequencyNumberButtonPress;
            Disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
