/*
 * Image-and-label button for one serial decoder choice. Clicking runs the view model's
 * SelectCommand. Changes to IsSelected are pushed back into the button's selected state, after
 * which the state handling runs and the image is redrawn.
 */
using System.Reactive.Disposables;

using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;

using Gtk;

using GarraRio.GTK.Controls.OptionPanelButton;

namespace GarraRioViews
{
  internal sealed class SerialDecoderChoiceButton : ThemedImageLabelButton
  {
    private readonly SerialDecoderChoiceViewModel _viewModel;
    private readonly CompositeDisposable          _disposable = new CompositeDisposable();

    /// <summary>
    /// The text passed to the base is the decoder name prefixed with "{}". The image resource id is
    /// looked up from the same name.
    /// </summary>
    public SerialDecoderChoiceButton(SerialDecoderChoiceViewModel vm) : base($"{{}}{vm.Name}",
                                                                             SerialDecodingLocalisations.GetImageResourceID(vm.Name),
                                                                             PositionType.Bottom, false, 54, 34,
                                                                             Align.Center, Align.Center)
    {
      _viewModel    = vm;
      WidthRequest  = 64;
      HeightRequest = 64;
      // Copies the selection once at construction; the binding set up in Bind keeps it current
      // afterwards.
      IsSelected    = _viewModel.IsSelected;

      Bind();
    }

    private void Bind()
    {
      _disposable.Add(this.AttachObserver(_viewModel.SelectCommand));
      _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsSelected, isSelected =>
      {
        IsSelected = isSelected;
        // Re-runs the state handling with the current State so the new IsSelected value takes
        // effect, then queues a redraw of the image.
        OnStateChanged(State);
        ThemedImage.QueueDraw();
      }));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposable.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
