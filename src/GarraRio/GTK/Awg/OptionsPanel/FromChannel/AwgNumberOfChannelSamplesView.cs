using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;
using Gdk;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel
{
  /// <summary>
  /// View of <see cref="AwgNumberOfChannelSamplesViewModel"/>
  /// </summary>
  public class AwgNumberOfChannelSamplesView : Gtk.Grid
  {

    #region Constants

    /// <summary>
    /// The localised text is formatted with NumberOfChannelSamples, so the key's text needs a place
    /// for that value.
    /// </summary>
    private const string NumberOfChannelKey = "SigGen.AwgNumberOfChannelSamplesLabel";

    #endregion

    #region Fields

    private readonly AwgNumberOfChannelSamplesViewModel viewModel;

    /// <summary>
    /// Owns the label, its localisation binding and the CSS provider.
    /// </summary>
    private readonly CompositeDisposable eventSubscriptions = new CompositeDisposable();

    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgNumberOfChannelSamplesView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views. The viewmodel is an instance of <see cref="AwgNumberOfChannelSamplesViewModel"/></param>
    public AwgNumberOfChannelSamplesView(AwgNumberOfChannelSamplesViewModel vm)
    {
      // There is no BindComponent or Invalidate call here; the label binding set up in
      // InitializeComponent is the only link to the view model.
      viewModel = vm;
      InitializeComponent();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      Hexpand = true;
      Vexpand = false;
      Halign = Align.Fill;
      Valign = Align.Start;

      var numberOfChannelSampesLabel = new Label()
      {
        Halign = Align.Start,
        Hexpand = true,
        Valign = Align.End,
        HeightRequest = 15,
        MarginBottom = 5,
        MarginTop = 5,
      };
      eventSubscriptions.Add(numberOfChannelSampesLabel);
      eventSubscriptions.Add(numberOfChannelSampesLabel.Localize(NumberOfChannelKey, viewModel, 
      ()=> viewModel.NumberOfChannelSamples ));

      Attach(numberOfChannelSampesLabel, 0, 0, 1, 1);

      var cssProvider = new ThemedCssProvider();
      eventSubscriptions.Add(cssProvider);
      cssProvider.ThemeWidget(numberOfChannelSampesLabel);
      ShowAll();
    }

    /// <summary>
    /// Override the <see cref="Dispose(bool)"/> method to disconnect all events and
    /// dispose of all resources.
    /// </summary>
    /// <param name="disposing">
    /// true if the consumer has called Dispose method directly. 
    /// false if the system has called the finalized method directly.
    /// The consumer should dispose of all resources where true
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The null check guards against a call made before the field initialiser has run.
        eventSubscriptions?.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
