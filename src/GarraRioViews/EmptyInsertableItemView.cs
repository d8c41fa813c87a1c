namespace GarraRioViews;

using System;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

/// <summary>
/// The UI for an empty space.
/// </summary>
internal sealed class EmptyInsertableItemView: VBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly FixedSizedTextBox disposables;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of the view's data.</param>
  /// <param name="width">The width of the empty space.</param>
  [IoCConstructorAttribute]
  public EmptyInsertableItemView(EmptyInsertableItemViewModel viewModel, Int32 width) {
    // The box is given the button height and the cell width, so an empty cell is sized like an
    // insertable item; it is packed into the view and also kept for disposal.
    this.disposables = new FixedSizedTextBox {
      HeightRequest = 22,
      WidthRequest = width
    };
    this.PackStart(this.disposables, false, false, 0);
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Disposes of the view.
  /// </summary>
  protected override void Dispose(Boolean disposing) {
    if (disposing) {
      this.disposables.Dispose();
    }
    base.Dispose(disposing);
  }
}
