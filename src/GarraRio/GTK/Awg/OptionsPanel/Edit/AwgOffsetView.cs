#region Using Directives

using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

#endregion

namespace GarraRio.GTK.Awg.OptionsPanel.Edit;

/// <summary>
/// View for <see cref="AwgOffsetViewModel" />
/// </summary>
public class AwgOffsetView : Grid
{
  #region Fields

  private readonly CompositeDisposable disposables = new ();
  private readonly AwgOffsetViewModel viewModel;
  private PlusMinusGroup upDownControl;
  private CalculatorEntry<AwgOffsetViewModel> displayEntry;
  private EventBox displayEventBox;
  private Label offsetLabel;

  #endregion

  #region Constructors

  /// <summary>Initializes a new instance of the <see cref="AwgOffsetView" /> class.</summary>
  /// <param name="vm">The view model.</param>
  public AwgOffsetView(AwgOffsetViewModel vm)
  {
    // The view model is stored before InitializeComponent, because the calculator entry and
    // plus/minus buttons are built from it.
    this.viewModel = vm;
    this.InitializeComponent();
    this.SetupBindings();

    // Invalidate runs after SetupBindings, so every binding is already attached when the view
    // model pushes its current values.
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
      // The handler is detached before the disposables go, so a late button release cannot reach a
      // disposed calculator entry.
      this.displayEventBox.ButtonReleaseEvent -= this.ChildClicked;
      this.disposables.Dispose();
    }

    base.Dispose(disposing);
  }

  // Due to the way the widgets are positioned inside their parent widget, need to add an event handler to the eventbox
  private void ChildClicked(object o, ButtonReleaseEventArgs args)
  {
    // Only button 1 opens the calculator popup; other buttons fall through to default handling.
    if (args.Event.Button == 1)
    {
      this.displayEntry.ShowPopup();
    }
  }

  private void InitializeComponent()
  {
    // Base grid will always have the offset label right above a new grid holding the up/down control and the display
    // entry, everything positioned at top-left
    this.HeightRequest = 22;
    this.WidthRequest = 100;

    this.offsetLabel = new Label
    {
      Halign = Align.Start,
      HeightRequest = 15
    };

    this.displayEntry = new CalculatorEntry<AwgOffsetViewModel>(
      this.viewModel,
      vm => vm.CurrentValue,
      vm => vm.Range);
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

    const int WIDGET_WIDTH = 128;

    this.upDownControl = new PlusMinusGroup(
      this.displayEventBox,
      this.viewModel.OffsetDown,
      this.viewModel.OffsetUp,
      UpDownGroupDimensions.ButtonWidth,
      11,
      false,
      true)
    {
      HeightRequest = 22,
      Halign = Align.Start,
      WidthRequest = WIDGET_WIDTH,
      MarginTop = 5
    };

    this.disposables.Add(this.upDownControl);
    
    var labelCssProvider = new ThemedCssProvider();
    this.disposables.Add(labelCssProvider);
    labelCssProvider.ThemeWidget(this.offsetLabel);
    
    this.displayEntry.StyleContext.AddClass("velbebex_medium_font_size");
    this.Attach(this.offsetLabel, 0, 0, 2, 1);
    this.Attach(this.upDownControl, 0, 1, 1, 1);
  }

  private void SetupBindings()
  {
    this.disposables.Add(this.offsetLabel.Localize("SigGen.OffsetLabel"));
    // The plus/minus buttons are bound by the PlusMinusGroup constructor.
    // Visibility is driven one way from IsAvailable, so the whole widget hides when offset does
    // not apply.
    this.disposables.Add(this.AttachPropertyUp<bool>(this.viewModel, () => this.Visible, () => this.viewModel.IsAvailable));
  }

  #endregion
}
