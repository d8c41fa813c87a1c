using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel
{
  /// <summary>
  /// View of <see cref="AwgSelectChannelViewModel"/>
  /// </summary>
  public class AwgSelectChannelView : Grid
  {
    #region Constants

    private const string LabelOnlyKey = "SigGen.AwgSelectChannelLabel";

    #endregion

    #region Fields

    private readonly AwgSelectChannelViewModel viewModel;

    private readonly CompositeDisposable eventSubscriptions = new();

    /// <summary>
    /// Disposed before eventSubscriptions in Dispose.
    /// </summary>
    private readonly CompositeDisposable compositeSubscriptions = new();

    /// <summary>
    /// Resolved from the container each time a view is created.
    /// </summary>
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(
      VelbebexIoC.DefaultInstanceName);

    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgSelectChannelView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views. The viewmodel is an instance of <see cref="AwgSelectChannelViewModel"/></param>
    public AwgSelectChannelView(AwgSelectChannelViewModel vm)
    {
      viewModel = vm;
      this.InitializeComponents();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    public void InitializeComponents()
    {
      Hexpand = true;
      Vexpand = false;
      Halign = Align.Fill;
      Valign = Align.Start;

      var label = new Label()
      {
        Halign = Align.Start,
        Hexpand = true,
        Valign = Align.End,
        HeightRequest = 15,
        MarginBottom = 5,
      };
      eventSubscriptions.Add(label);

      eventSubscriptions.Add(label.Localize(LabelOnlyKey, false));

      // Four channel buttons per row, each 190 / 4 = 47 pixels wide after integer division.
      var columns = 4;

      // The control builds one button per entry in AvailableChannels and keeps them in step with
      // that collection.
      var list = new SynchronizedChoiceWrappingMultiStateControl(190 / columns, 22, columns, viewModel.AvailableChannels)
      {
        HeightRequest = 22,
        Vexpand = false,
        Hexpand = true,
        Halign = Align.Fill,
      };
      eventSubscriptions.Add(list);

      Attach(label, 0, 0, 1, 1);
      Attach(list, 0, 1, 1, 1);

      var cssProvider = new ThemedCssProvider();
      eventSubscriptions.Add(cssProvider);
      cssProvider.ThemeWidget(label);

      // Shows the label and the channel list, since the parent may already be visible.
      this.ShowAll();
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
        // The null checks guard against a call made before the field initialisers have run.
        compositeSubscriptions?.Dispose();
        eventSubscriptions?.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
