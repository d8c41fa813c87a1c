/*
 * Builds a scrollable grid of decoder buttons, one for each entry in the view model's
 * SerialDecoders list. Each button widget comes from the view locator, chosen by the entry's
 * runtime type and given that entry as its constructor argument. The scrolled container and every
 * created button are kept in one CompositeDisposable, which is released when the grid is disposed.
 */
using System.Reactive.Disposables;

using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using GarraRio.GTK.Controls.Themed;

using Gtk;

using Velbebex.MVVM.IoC;

using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Decoders
{
  public class SerialDecodingDecodersView : Grid
  {
    private readonly SerialDecodingDecodersViewModel _viewModel;
    private readonly CompositeDisposable             _disposable = new CompositeDisposable();
    /// <summary>
    /// Used for both the left and the top margin of the button container.
    /// </summary>
    private readonly int                             _marginLeft = 10;

    public SerialDecodingDecodersView(SerialDecodingDecodersViewModel vm)
    {
      _viewModel = vm;
      
      BuildView();
    }
    
    private void BuildView()
    {
      SetSizeRequest(LayoutConstants.DefaultSize.Width, LayoutConstants.DefaultSize.Height);
      
      var decodersScrolledWindow = new ThemedSlider(true)
      {
        Valign  = Align.Fill,
        Halign  = Align.Fill,
      };
      _disposable.Add(decodersScrolledWindow);

      var decoderButtonContainer = new Grid
      {
        MarginLeft    = _marginLeft,
        MarginTop     = _marginLeft,
        MarginRight   = 2,
        Valign        = Align.Fill,
        Halign        = Align.Fill
      };
      
      decodersScrolledWindow.AddWithViewport(decoderButtonContainer);

      Attach(decodersScrolledWindow, 0, 0, 1, 1);
      
      var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

      // Create a button for each available serial decoder
      for (var i = 0; i < _viewModel.SerialDecoders.Count; i++)
      {
        // If the locator returns something that is not a Widget, that entry is skipped. Its grid
        // cell stays empty because the position still comes from i.
        if (viewLocator.CreateView(_viewModel.SerialDecoders[i].GetType(), new object[] { _viewModel.SerialDecoders[i] }) is Widget button)
        {
          _disposable.Add(button);
          // Buttons fill rows of seven cells. For example, index 9 goes to column 9 % 7 = 2 on row
          // 9 / 7 = 1.
          decoderButtonContainer.Attach(button, i % 7, i / 7, 1, 1);
        }
      }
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
