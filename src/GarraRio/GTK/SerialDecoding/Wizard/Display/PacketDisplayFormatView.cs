/*
 * Abstract base for a display-format panel: a title label above a horizontal row of choices, bound
 * to the view model's DisplayType and AvailableDisplayTypes. Subclasses supply only the title's
 * resource id through TitleResourceId. The base constructor reads that id when it localizes the
 * label, before any subclass constructor body runs. An override must therefore not depend on
 * subclass fields set in the subclass constructor. Widgets and the localisation link go into the
 * shared _disposable, which subclasses can also add to.
 */
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display
{
  public abstract class PacketDisplayFormatView : Grid
  {
    /// <summary>
    /// Protected so derived views can register their own disposables and have them released
    /// together with the base's.
    /// </summary>
    protected readonly CompositeDisposable _disposable = new CompositeDisposable();
    private readonly PacketDisplayFormatViewModelBase _viewModel;
    private Label _label;
    private MultiStateListRow<PacketDisplayFormatViewModelBase> _multiStateCheckButton;

    protected PacketDisplayFormatView(PacketDisplayFormatViewModelBase vm)
    {
      _viewModel = vm;

      // BuildView must run first, because RegisterLocalisations uses _label, which is only created
      // there.
      BuildView();
      RegisterLocalisations();
    }

    protected abstract string TitleResourceId { get; }

    private void BuildView()
    {
      Hexpand = true;
      Halign  = Align.Fill;
      Valign  = Align.Start;

      _label = new Label
      {
        HeightRequest = 15,
        Halign        = Align.Start,
        Valign        = Align.End,
        MarginBottom  = 5
      };
      Attach(_label, 0, 0, 1, 1);

      _multiStateCheckButton = new MultiStateListRow<PacketDisplayFormatViewModelBase>(_viewModel,
                                                                                       vm => vm.DisplayType,
                                                                                       vm => vm.AvailableDisplayTypes,
                                                                                       "SerialDecoding.ByteDisplayType_{0}",
                                                                                       null,
                                                                                       MultiStateListOrientation.Horizontal,
                                                                                       null,
                                                                                       true,
                                                                                       5,
                                                                                       -1,
                                                                                       20,
                                                                                       true,
                                                                                       true,
                                                                                       0);
      // The choice row is released with the view. The row is attached below the label.
      _disposable.Add(_multiStateCheckButton);
      
      Attach(_multiStateCheckButton, 0, 1, 1, 1);

      SetTheme();
    }

    private void SetTheme()
    {
      // This provider is disposed as soon as the label has been themed, rather than being kept in
      // _disposable.
      using (var cssProvider = new ThemedCssProvider())
      {
        cssProvider.ThemeWidget(_label);
      }
    }

    private void RegisterLocalisations()
    {
      // The returned subscription is kept so that the label's localisation link ends when the view
      // is disposed.
      _disposable.Add(_label.Localize(TitleResourceId));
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
