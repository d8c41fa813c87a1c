using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;

namespace GarraRio.GTK.Awg.OptionsPanel.Edit
{
  /// <summary>
  /// View of <see cref="AwgNumberOfSamplesViewModel"/>
  /// </summary>
  public class AwgNumberOfSamplesView : Grid
  {
    #region Fields

    private readonly AwgNumberOfSamplesViewModel viewModel;

    private PlusMinusGroup upDownWidget;

    /// <summary>
    /// Bound to NumberOfSamples and limited by Range; it shows five significant figures with no
    /// decimal places on the unit.
    /// </summary>
    private CalculatorEntry<AwgNumberOfSamplesViewModel> entry;

    private EventBox eventBox;

    private Label label;

    private ContextHelpButton info;

    private readonly CompositeDisposable eventSubscriptions = new();

    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AwgNumberOfSamplesView"/> class.
    /// </summary>
    /// <param name="vm">the viewmodel for this view. This is provided in the constructor as opposed to 
    /// just having a 'ViewModel' property. This is better as the contract is immediately clear and if we used
    /// reflection to load the Views, then the Views will be forced to have a parameterless constructor that can be 
    /// be called with the binding of the ViewModel left undone. AvaloniaUI default templates always use reflection 
    /// to load the Views. The viewmodel is an instance of <see cref="AwgNumberOfSamplesViewModel"/></param>
    public AwgNumberOfSamplesView(AwgNumberOfSamplesViewModel vm)
    {
      this.viewModel = vm;
      InitializeComponent();
      BindComponent();

      // Refreshes after BindComponent, so the visibility binding and the entry show the current
      // state.
      this.viewModel.Invalidate();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
      this.HeightRequest = 22;
      this.WidthRequest = 100;

      var numberFormat = NumberFormatSignificantFigures.CreateSignificantFigures(() => 5, "");
      var unitFormat = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, "");

      label = new Label()
      {
        Halign = Align.Start,
        HeightRequest = 15,
      };

      info = new ContextHelpButton("SigGen.AwgNumberOfSamplesInfo", "IconsImages.General_InfoButton_alpha_40x40", "");
      eventSubscriptions.Add(info);
      var upperBox = new HBox();
      upperBox.PackStart(label, false, false, 0);
      upperBox.PackStart(info, false, false, 8);

      entry = new CalculatorEntry<AwgNumberOfSamplesViewModel>(
        viewModel,
        vm=>vm.NumberOfSamples,
        vm => vm.Range,
        unitFormat, 
        numberFormat, 
        PositionType.Bottom, 
        false);
      eventSubscriptions.Add(entry);

      #region set up handling for double clicking in the entry box

      eventBox = new EventBox()
      {
        Halign = Align.Fill,
        Hexpand = true,
        Valign = Align.Fill,
        Vexpand = true,
      };
      eventBox.Add(entry);

      eventBox.ButtonReleaseEvent += PopupEventBoxClicked;

      #endregion

      var plusMinusWidth = 128;

      upDownWidget = new PlusMinusGroup(
        eventBox, 
        viewModel.Previous, viewModel.Next,
        UpDownGroupDimensions.ButtonWidth,
        11,
        false, true)
      {
        HeightRequest = 22,
        Halign = Align.Start,
        WidthRequest = plusMinusWidth,
        MarginTop = 5,
      };
      eventSubscriptions.Add(upDownWidget);

      var cssProvider = new ThemedCssProvider();
      eventSubscriptions.Add(cssProvider);
      cssProvider.ThemeWidget(label);
      entry.StyleContext.AddClass("velbebex_medium_font_size");

      Attach(upperBox, 0, 0, 2, 1);
      
      Attach(upDownWidget, 0, 1, 1, 1);

     }

    /// <summary>
    /// Binds the eventHandlers and properties for the components.
    /// </summary>
    private void BindComponent()
    {
      eventSubscriptions.Add(label.Localize("SigGen.AwgNumberOfSamplesLabel", false));

      // The whole view is shown or hidden according to the view model's Available.
      eventSubscriptions.Add(
        this.AttachPropertyUp(viewModel, () => Visible, () => viewModel.Available));
    }

    /// <summary>
    /// The entry sits inside eventBox, so releasing the mouse over it arrives here.
    /// </summary>
    void PopupEventBoxClicked(object a, ButtonReleaseEventArgs b)
    {
      // Only button 1, the primary mouse button, opens the calculator popup when it is released.
      if (b.Event.Button == 1)
      {
        entry.ShowPopup();
      }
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
        // The handler was attached with +=, so it must be removed by hand; eventBox was never
        // added to eventSubscriptions.
        eventBox.ButtonReleaseEvent -= PopupEventBoxClicked;
        eventSubscriptions.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
