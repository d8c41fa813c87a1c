using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews;

/// <summary>
/// View for <see cref="AwgScaleViewModel" />
/// </summary>
internal sealed class AwgScaleView : Grid
{
  #region Fields

  private readonly CompositeDisposable disposables = new ();
  private readonly AwgScaleViewModel viewModel;
  private PlusMinusGroup upDownControl;
  private CalculatorEntry<AwgScaleViewModel> displayEntry;
  private EventBox displayEventBox;
  private Label scaleLabel;

  #endregion

  #region Constructors

  /// <summary>Initializes a new instance of the <see cref="AwgScaleView" /> class.</summary>
  /// <param name="vm">The view model.</param>
  public AwgScaleView(AwgScaleViewModel vm)
  {
    // The view model is stored first because InitializeComponent builds the calculator entry and
    // buttons from it.
    this.viewModel = vm;
    this.InitializeComponent();
    this.SetupBindings();

    // Invalidate comes last so the bindings set up just before receive the initial values.
    this.viewModel.Invalidate();
  }

  #endregion

  #region Instance Methods

  /// <summary>
  /// Method for handling disposal
  /// </summary>
  /// <param name="disposing">If true method manually called</param>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // The click handler is removed before disposal so a release cannot call ShowPopup on a
      // disposed entry.
      this.displayEventBox.ButtonReleaseEvent -= this.ChildClicked;
      this.disposables.Dispose();
    }

    base.Dispose(disposing);
  }

  // Due to the way the widgets are positioned inside their parent widget, need to add an event handler to the eventbox
  private void ChildClicked(object sender, ButtonReleaseEventArgs args)
  {
    // Only button 1 opens the calculator popup.
    if (args.Event.Button == 1)
    {
      this.displayEntry.ShowPopup();
    }
  }

  private void InitializeComponent()
  {
    // Base grid will always have the scale label right above a new grid holding the up/down control and the display
    // entry, everything positioned at top-left
    this.HeightRequest = 22;
    this.WidthRequest = 100;

    this.scaleLabel = new Label
    {
      Halign = Align.Start,
      HeightRequest = 15
    };

    this.displayEntry = new CalculatorEntry<AwgScaleViewModel>(
      this.viewModel,
      vm => vm.CurrentValue,
      vm => vm.Range)
    {
      Prefix = "x ",
    };
    this.disposables.Add(this.displayEntry);

    this.displayEventBox = new EventBox
    {
      Halign = Align.Fill,
      Valign = Align.Fill,
      Hexpand = true,
      Vexpand = true
    };
    this.displayEventBox.Add(this.displayEntry);
    this.displayEventBox.ButtonReleaseEvent += this.ChildClicked;

    const int widgetWidth = 128;

    this.upDownControl = new PlusMinusGroup(
      this.displayEventBox,
      this.viewModel.ScaleDown,
      this.viewModel.ScaleUp,
      UpDownGroupDimensions.ButtonWidth,
      11,
      false,
      true)
    {
      HeightRequest = 22,
      Halign = Align.Start,
      WidthRequest = widgetWidth,
      MarginTop = 5
    };

    this.disposables.Add(this.upDownControl);
    
    var labelCssProvider = new ThemedCssProvider();
    this.disposables.Add(labelCssProvider);
    labelCssProvider.ThemeWidget(this.scaleLabel);
    
    this.displayEntry.StyleContext.AddClass("velbebex_medium_font_size");
    this.Attach(this.scaleLabel, 0, 0, 2, 1);
    this.Attach(this.upDownControl, 0, 1, 1, 1);
  }

  private void SetupBindings()
  {
    this.disposables.Add(this.scaleLabel.Localize("SigGen.AwgScaleLabel"));
    // Unlike the offset view, no AttachObserver is added for the buttons; ScaleDown and ScaleUp
    // reach them only through the PlusMinusGroup constructor.
    this.disposables.Add(this.AttachPropertyUp<bool>(this.viewModel, () => this.Visible, () => this.viewModel.IsAvailable));
  }

  #endregion
}
