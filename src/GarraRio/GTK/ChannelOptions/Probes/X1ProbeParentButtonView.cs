/*
 * Shows a probe hardware group as an image-and-label button whose text and image resource keys
 * come from the view model's HardwareGroup. Its selected look follows the view model's Selected
 * property, and the button is connected to the SelectProbe command.
 */
using System.Linq.Expressions;
using Gtk;
using GarraRio.GTK.Controls.OptionPanelButton;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.Helpers.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace GarraRio.GTK.ChannelOptions.Probes;

public class X1ProbeParentButtonView : GarraRio.GTK.Controls.OptionPanelButton.ThemedImageLabelButton
{
    private readonly X1ProbeParentButtonViewModel mViewModel;

    public X1ProbeParentButtonView (X1ProbeParentButtonViewModel viewModel)
        : base (HardwareGroupLocalizations.ToResourceString (viewModel.HardwareGroup), HardwareGroupLocalizations.ToImageResourceString (viewModel.HardwareGroup), PositionType.Bottom, false, 54, 34, Align.Center, Align.Center)
    {
        mViewModel      = viewModel;
        Initialize ();
        mViewModel.Invalidate ();
    }

    private void Initialize ()
    {
        Disposable.Add (mViewModel.AttachMethodUp (() => mViewModel.Selected, SetSelected));
        Disposable.Add (this.AttachObserver (mViewModel.SelectProbe));
    }

    private void SetSelected (bool selected)
    {
        IsSelected = selected;
        // After IsSelected changes, the state-change handler is run again with the current state
        // and the image is queued for redraw.
        OnStateChanged (State);
        ThemedImage.QueueDraw ();
    }

}
