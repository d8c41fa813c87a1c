/*
 * Shows one selectable wave type as a 64 by 64 image button, with its title and image taken from
 * resource ids on the view model. The button is attached to ViewModel.Select as an observer, and
 * both the button and that subscription are released in Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab;

public class SignalGeneratorWaveTypeChoiceView : Grid
{
    private readonly SignalGeneratorWaveTypeChoiceViewModel ViewModel;
    private readonly CompositeDisposable Disposables = new();
    private ThemedImageLabelButton WaveTypeImageLabelButton;

    public SignalGeneratorWaveTypeChoiceView(SignalGeneratorWaveTypeChoiceViewModel vm)
    {
        ViewModel = vm;
        CreateControls();
        CreateBindings();
        ViewModel.Invalidate();
    }

    private void CreateControls()
    {
        // The grid and the button both request 64 by 64, so the tile keeps that size while the
        // button expands to fill it.
        WidthRequest = 64;
        HeightRequest = 64;

        // The label is placed below the image. IsSelected is copied once from the view model here,
        // and nothing in this class updates it afterward.
        WaveTypeImageLabelButton = new ThemedImageLabelButton
        (
            ViewModel.TitleResourceId,
            ViewModel.ImageResourceId,
            PositionType.Bottom,
            false,
            Dimensions.ImageButtonSize.Width,
            Dimensions.ImageButtonSize.Height,
            gridVerticalAlign: Align.Center,
            gridHorizontalAlign: Align.Center,
            outerPadding: 5,
            imagePadding: 5,
            labelSize: "smallFont"
        )
        {
            IsSelected = ViewModel.IsSelected,
            Rounded = true,
            WidthRequest = 64,
            HeightRequest = 64,
            Hexpand = true,
            Halign = Align.Fill,
            Vexpand = true,
            Valign = Align.Fill
        };
        Disposables.Add(WaveTypeImageLabelButton);

        Attach(WaveTypeImageLabelButton, 0, 0, 1, 1);
    }

    private void CreateBindings()
    {
        // The returned subscription is kept so disposing the view detaches the button from
        // ViewModel.Select.
        Disposables.Add(WaveTypeImageLabelButton.AttachObserver(ViewModel.Select));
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
