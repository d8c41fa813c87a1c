/*
 * Builds one tile of the trigger type picker. The tile is a coloured image-and-label button whose
 * title and image ids come from the item's trigger type, optionally with a beta icon in the same
 * grid cell. Clicking the button goes to SelectTriggerTypeCommand, and its selected look tracks
 * the view model's IsSelected through SelectionChanged.
 */
using Gdk;
using Gtk;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers;
using GarraRio.GTK.Controls.OptionPanelButton;
using System.Reactive.Disposables;
using Action = System.Action;

namespace GarraRio.GTK.Triggers;

public class TriggerTypeSelectionItemView : Grid
{
    private readonly TriggerTypeSelectionItemViewModel viewModel;
    private ColouredImageLabelButton selectButton;
    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable disposables = new();

    public TriggerTypeSelectionItemView(TriggerTypeSelectionItemViewModel vm)
    {
        viewModel = vm;

        Create();
        WhenUpdated();

        viewModel.Invalidate();
    }

    private void Create()
    {
        // Both ids are derived once, at construction, from TriggerType; a later change of
        // TriggerType does not update the button.
        string triggerTitleId = TriggerLocalisations.TriggerTypeToTitleIdConverter(viewModel.TriggerType);
        string imageIdString = TriggerLocalisations.TriggerTypeToImageIdConverter(viewModel.TriggerType);

        selectButton = new(triggerTitleId, imageIdString, PositionType.Bottom, false, 54, 34, Align.Center, Align.Center, null)
        {
            HeightRequest = 64,
            WidthRequest = 64,
            Margin = 2
        };
        disposables.Add(selectButton);

        // The beta icon and the button share grid cell 0,0, with the icon pinned to the cell's
        // top-right corner.
        if (viewModel.IsBeta)
        {
            Image betaImage = new()
            {
                Halign = Align.End,
                Valign = Align.Start,
                HeightRequest = 22,
                Pixbuf = new Pixbuf(localizer.GetObject("IconsImages.BetaIcon_100x100") as byte[], 22, 22),
                Margin = 2
            };
            disposables.Add(betaImage);
            Attach(betaImage, 0, 0, 1, 1);
        }

        Attach(selectButton, 0, 0, 1, 1);
    }

    private void WhenUpdated()
    {
        selectButton.AttachObserver(viewModel.SelectTriggerTypeCommand);

        // Each IsSelected change is passed to SelectionChanged, which copies the new value onto
        // the button's IsSelected.
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsSelected, SelectionChanged));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    private void SelectionChanged(bool newSelection)
    {
        selectButton.IsSelected = newSelection;
    }
}
