/*
 * Edits a digital port's threshold. A localized caption sits above a plus/minus control whose
 * middle is a calculator entry bound to the view model's ThresholdValue and ThresholdRange; the
 * plus/minus buttons run the decrease and increase commands. Releasing the left mouse button over
 * the entry's event box opens the calculator popup. The constructor creates the disposable
 * collection and the theme provider first, since createLabel needs the provider and every part
 * registers with the collection. Events are hooked only after buildLayout has created the event
 * box.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;

using Gtk;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

using EventBox = Gtk.EventBox;

namespace GarraRioViews;

using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.DigitalChannels;

internal sealed class DigitalPortThresholdView : VBox
{
    public DigitalPortThresholdView(DigitalPortThresholdViewModel vm)
    {
        digitalPortThresholdViewModel = vm;
        digitalPortThresholdBindings = new CompositeDisposable();
        themedCssProvider = new ThemedCssProvider();
        digitalPortThresholdBindings.Add(themedCssProvider);

        buildLayout();
        subscribeEvents();

        digitalPortThresholdViewModel.Invalidate();
    }

    private void buildLayout()
    {
        Halign = Align.Fill;
        Hexpand = true;

        Label lb = createLabel("DigitalPorts.Threshold");
        PackStart(lb, false, false, 0);

        Box valBox = new Box(Orientation.Vertical, 0) { Halign = Align.Start, Hexpand = true, Valign = Align.Start, Orientation = Orientation.Vertical };

        // The two lambdas select the bound value and its allowed range from the view model.
        calculatorEntry = new CalculatorEntry<DigitalPortThresholdViewModel>(digitalPortThresholdViewModel, vm => vm.ThresholdValue, vm => vm.ThresholdRange, PositionType.Top);
        digitalPortThresholdBindings.Add(calculatorEntry);
        valBox.PackStart(calculatorEntry, true, true, 0);
        digitalPortThresholdBindings.Add(valBox);

        // The event box catches button releases over the entry area, which onLabelPress turns into
        // a popup request.
        eventBox = new EventBox { valBox };
        digitalPortThresholdBindings.Add(eventBox);

        plusMinusGroup = new PlusMinusGroup(eventBox, digitalPortThresholdViewModel.DecreaseThresholdValue, digitalPortThresholdViewModel.IncreaseThresholdValue,
                                            PlusMinusButtonDimensions.NormalSize, FontSizes.Description, false)
                         {
                             Halign = Align.Fill,
                             Hexpand = true,
                             HeightRequest = 22
                         };

        digitalPortThresholdBindings.Add(plusMinusGroup);
        PackStart(plusMinusGroup, false, false, 0);
    }

    private Label createLabel(string text = null)
    {
        Label label = new Label
        {
            Halign = Align.Start,
            MarginTop = 15,
            MarginBottom = 5
        };
        
        // With a null text no localization binding is made and the label stays empty, but it is
        // still themed.
        if (text != null)
        {
            digitalPortThresholdBindings.Add(label.Localize(text, false));
        }

        themedCssProvider.ThemeWidget(label);

        return label;
    }
    
    private void onLabelPress(object sender, ButtonReleaseEventArgs buttonReleaseArgs)
    {
        // Button 1 is the primary mouse button; releases of other buttons are ignored.
        if (buttonReleaseArgs.Event.Button == 1)
        {
            calculatorEntry.ShowPopup();
        }
    }

    private void subscribeEvents()
    {
        eventBox.ButtonReleaseEvent += onLabelPress;
        // Unhooking is registered with the same collection, so Dispose removes the handler.
        digitalPortThresholdBindings.Add(Disposable.Create(() => eventBox.ButtonReleaseEvent -= onLabelPress));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            digitalPortThresholdBindings.Dispose();
        }

        base.Dispose(disposing);
    }

    private readonly DigitalPortThresholdViewModel digitalPortThresholdViewModel;
    private readonly CompositeDisposable digitalPortThresholdBindings;
    private CalculatorEntry<DigitalPortThresholdViewModel> calculatorEntry;
    private readonly ThemedCssProvider themedCssProvider;
    private EventBox eventBox;
    private PlusMinusGroup plusMinusGroup;
}
