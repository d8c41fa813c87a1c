/*
 * Shows the trigger direction choices as a horizontal multi-state row under a label whose text
 * depends on the current trigger type. The label is re-localised whenever CurrentTriggerType
 * changes, with ChooseTriggerTypeLabel picking the text, and the row's sensitivity follows
 * IsAvailable. On every size allocation, the row's width and alignment are recomputed from how
 * many directions are available, so the row only widens to maxWidth when three or more are
 * offered.
 */
using System;
using System.Linq.Expressions;
using Gtk;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using Label = Gtk.Label;

namespace GarraRio.GTK.Triggers.Properties;

public class TriggerDirectionView : VBox
{
    private readonly TriggerDirectionViewModel viewModel;
    /// <summary>
    /// Shared by all instances and resolved once from the IoC container when the class is first
    /// used.
    /// </summary>
    private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable disposables = new();
    /// <summary>
    /// Width the direction row takes when three or more directions are offered; with fewer it uses
    /// this box's WidthRequest.
    /// </summary>
    private readonly int maxWidth;
    private MultiStateListRow<TriggerDirectionViewModel> directionRow;
    private Label directionLabel;

    public TriggerDirectionView(TriggerDirectionViewModel vm, int widthRequest, int maxWidth)
        : base(false, 0)
    {
        WidthRequest = widthRequest;
        this.maxWidth = maxWidth;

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
        Hexpand = true;
        MarginTop = 15;

        // Starts empty; its text is set by the localisation binding in WireInEvents.
        directionLabel = new Label("")
        {
            Valign = Align.Start,
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5,
        };
        PackStart(directionLabel, false, false, 0);

        directionRow = new MultiStateListRow<TriggerDirectionViewModel>(
            viewModel,
            vm => vm.CurrentDirection,
            vm => vm.AvailableDirectionCollection,
            @"Toolbars.Triggering.Direction.{0}",
            null,
            MultiStateListOrientation.Horizontal,
            null,
            true,
            -1,
            -1,
            20,
            true,
            true,
            0);
        disposables.Add(directionRow);

        ThemedCssProvider themedProvider = new();
        disposables.Add(themedProvider);

        themedProvider.ThemeWidget(directionLabel);

        PackStart(directionRow, false, false, 0);
    }

    private void WireInEvents()
    {
        // The label text is recomputed each time CurrentTriggerType changes.
        disposables.Add(directionLabel.Localize(() => directionLabel.Text, viewModel, new Expression<Func<object>>[]
        {
            () => viewModel.CurrentTriggerType
        }, ChooseTriggerTypeLabel));
        disposables.Add(directionRow.AttachPropertyUp(viewModel, () => directionRow.Sensitive, () => viewModel.IsAvailable));
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // The count is clamped to the range 1 to 3. With 0, 1 or 2 choices, the row is
        // start-aligned at WidthRequest, so 2 choices with WidthRequest 120 give a row 120 wide.
        // With 3 or more, it fills the box at maxWidth.
        var numberOfDirectionChoices = Math.Min(Math.Max(viewModel.AvailableDirectionCollection.Count, 1), 3);
        var buttonWidth = numberOfDirectionChoices < 3 ? WidthRequest : maxWidth;
        directionRow.Halign = numberOfDirectionChoices < 3 ? Align.Start : Align.Fill;
        directionRow.WidthRequest = buttonWidth;

        base.OnSizeAllocated(allocation);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Ignores args and reads CurrentTriggerType directly from the view model to choose the text
    /// id.
    /// </summary>
    private string ChooseTriggerTypeLabel(object[] args)
    {
        string labelTextId = TriggerLocalisations.DirectionLabelConverter(viewModel.CurrentTriggerType);
        return @"\{}" + localizer.GetString(labelTextId);
    }
}
