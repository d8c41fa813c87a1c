/*
 * Shows the analog trigger source choices as one multi-state control sized from the width the
 * caller passes in. The whole box greys out when the view model's IsAvailable is false. The
 * constructor builds the control first, then attaches the sensitivity binding, and calls
 * Invalidate last, once the binding exists.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties;

public class TriggerAnalogSourceView : VBox
{
    private readonly TriggerAnalogSourceViewModel viewModel;
    private readonly CompositeDisposable disposables = new();
    private SynchronizedChoiceWrappingMultiStateControl sourceControl;

    public TriggerAnalogSourceView(TriggerAnalogSourceViewModel vm, int widthRequest)
        : base(false, 0)
    {
        WidthRequest = widthRequest;

        viewModel = vm;

        BuildComponents();

        WireInEvents();

        viewModel.Invalidate();
    }

    private void BuildComponents()
    {
        Valign = Align.Center;
        Vexpand = false;
        Halign = Align.Fill;
        Hexpand = false;

        // Each choice slot gets a quarter of the box width, so a width request of 200 gives slots
        // 50 wide.
        var braSlotWidth = WidthRequest / 4;
        sourceControl = new SynchronizedChoiceWrappingMultiStateControl(braSlotWidth, 22, 4, viewModel.TriggerSources);
        disposables.Add(sourceControl);
        sourceControl.StyleContext.AddClass("velbebex_medium_font_size");
        PackStart(sourceControl, false, false, 0);
    }

    private void WireInEvents()
    {
        // Binds the box's own Sensitive, so the control inside greys out with it.
        disposables.Add(this.AttachPropertyUp(viewModel, () => Sensitive, () => viewModel.IsAvailable));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables?.Dispose();
        }

        base.Dispose(disposing);
    }
}
