using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;

namespace GarraRio.GTK.Awg.OptionsPanel.Edit
{
  /// <summary>
  /// View of <see cref="AwgNormaliseViewModel"/>
  /// </summary>
  public class AwgNormaliseView : Grid
  {
    #region Fields

    private readonly AwgNormaliseViewModel viewModel;

    private ThemedImageLabelButton button;

    private readonly CompositeDisposable eventSubscriptions = new();

    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgNormaliseView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views. The viewmodel is an instance of <see cref="AwgNormaliseViewModel"/></param>
    public AwgNormaliseView(AwgNormaliseViewModel vm)
    {
      this.viewModel = vm;
      InitializeComponent();
      BindComponent();

      // Called only after the button is bound, so the button receives the state the view model
      // pushes out.
      this.viewModel.Invalidate();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      button = new ThemedImageLabelButton(
        "SigGen.AwgEditType.Normalise", 
        "IconsImages.Awg_Normalize_104x64", 
        PositionType.Right,
        isInverted: false,
        width: 24, height: 16,
        gridHorizontalAlign: Align.Center, gridVerticalAlign: Align.Fill,
        outerPadding: 5, imagePadding: 10,
        labelSize: "mediumFont")
      {
        Halign = Align.Start,
        Hexpand = false,
        Valign = Align.Start,
        Vexpand = false,
        WidthRequest = 128,
        HeightRequest = 22,
      };
      eventSubscriptions.Add(button);

      Attach(button, 0, 0, 1, 1);
      var cssProvider = new ThemedCssProvider();
      eventSubscriptions.Add(cssProvider);
      cssProvider.ThemeWidget(button);
    }

    /// <summary>
    /// Binds the eventHandlers and properties for the components.
    /// </summary>
    private void BindComponent()
    {
      // Clicks run the view model's Normalise; disposing the subscription stops this.
      eventSubscriptions.Add(button.AttachObserver(viewModel.Normalise));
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
        // Also disposes the button and the CSS provider, which were added to this collection.
        eventSubscriptions.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
