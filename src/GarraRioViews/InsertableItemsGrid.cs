namespace GarraRioViews;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// A grid of items that can be inserted into a formula.
/// </summary>
internal sealed class InsertableItemsGrid: VBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly CompositeDisposable disposables;
  private readonly IViewLocator viewLocator;
  private readonly InsertableItemRowViewModel viewModel;
  private readonly Int32 width;
  private readonly Int32 margin;

  // -----------------------------------------------------------------
  // FIELDS -----------------------------------------------------------
  // -----------------------------------------------------------------
  private Grid panel;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of the view's data.</param>
  /// <param name="viewLocator">A view location service for loading the appropriate view for a given view model.</param>
  [IoCConstructorAttribute]
  public InsertableItemsGrid(InsertableItemRowViewModel viewModel, IViewLocator viewLocator, Int32 width, Int32 margin) {
    this.disposables = new CompositeDisposable();

    this.viewModel = viewModel;
    this.viewLocator = viewLocator;
    this.width = width;
    this.margin = margin;

    this.StructureDocument();
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Structures the layout of the view.
  /// </summary>
  private void StructureDocument() {
    this.panel = new() { ColumnHomogeneous = true, ColumnSpacing = 4u, RowSpacing = 4u };
    this.PackStart(this.panel, expand: false, fill: false, padding: 0u);

    // ToArray keeps the created cells fixed, so the ones disposed are the same ones attached to
    // the grid.
    VBox[] items = this.viewModel.InsertableItems.Select(this.CreateItem).ToArray();
    foreach (VBox item in items) {
      this.disposables.Add(item);
    }

    this.AddItems(items);
  }

  private VBox CreateItem(InsertableItemViewModel item) =>
    this.viewLocator.CreateView(item.GetType(), item, this.width) as VBox;

  private void AddItems(IEnumerable<VBox> cells) {
    // The margin value serves as the column count: cells fill a row left to right and wrap once
    // column reaches it.
    var column = 0;
    var row = 0;

    foreach (VBox childView in cells) {
      // For example a margin of 5 with 7 items places items 0 to 4 in row 0 and items 5 and 6 in
      // row 1.
      if (column >= this.margin) {
        column = 0;
        ++row;
      }

      this.panel.Attach(childView, column, row, 1, 1);

      ++column;
    }

    // The last row is padded with empty cells up to the column count so the homogeneous columns
    // keep the same width; with 7 items and a margin of 5, columns 2 to 4 of row 1 get padding
    // cells.
    while (column < this.margin) {
      this.panel.Attach(new EmptyInsertableItemView(null, this.width), column, row, 1, 1);

      ++column;
    }
  }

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
