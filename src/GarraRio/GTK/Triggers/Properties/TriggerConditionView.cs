/*
 * Presents the trigger condition as a vertical multi-state list row. The row is bound to the view
 * model's current condition and to its collection of available conditions, and builds its text
 * keys from the given format string. The row is the box's only child and fills it, and its
 * sensitivity follows IsAvailable. The row and the binding are held in one CompositeDisposable,
 * which is released when the widget is disposed with disposing set.
 */
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties;

public class TriggerConditionView : VBox
{
    private readonly TriggerConditionViewModel viewModel;
    private readonly CompositeDisposable disposables = new();
    private MultiStateListRow<TriggerConditionViewModel> conditionRow;

    public TriggerConditionView(TriggerConditionViewModel vm, int widthRequest)
        : base(false, 0)
    {
        this.WidthRequest = widthRequest;
        viewModel = vm;

        Controls();
        WireInEvents();

        viewModel.Invalidate();
    }

    private void Controls()
    {
        Valign = Align.Start;
        Vexpand = false;
        Halign = Align.Fill;
        Hexpand = false;
        MarginBottom = 15;

        // The two selectors give the chosen value and the list of values, and the string with {0}
        // is the key pattern; the positional literals after it are settings whose meaning lies in
        // MultiStateListRow.
        conditionRow = new MultiStateListRow<TriggerConditionViewModel>(
            viewModel,
            vm => vm.CurrentCondition,
            vm => vm.AvailableConditionCollection,
            @"Toolbars.Triggering.PwqType.{0}",
            null,
            MultiStateListOrientation.Vertical,
            null,
            true,
            2,
            -1,
            20,
            true,
            true,
            0);

        disposables.Add(conditionRow);

        PackStart(conditionRow, true, true, 0);
    }

    private void WireInEvents()
    {
        // Only the row's sensitivity is bound; the surrounding box itself stays sensitive.
        disposables.Add(conditionRow.AttachPropertyUp(viewModel, () => conditionRow.Sensitive, () => viewModel.IsAvailable));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
