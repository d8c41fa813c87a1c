namespace GarraRioViews;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// The UI for a section of the formula editor.
/// </summary>
internal sealed class InsertSectionView: VBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly CompositeDisposable disposables;
  private readonly IViewLocator viewLocator;
  private readonly InsertSectionViewModel viewModel;
  private readonly Boolean addHeaderRow;
  private readonly Int32 width;
  private readonly Int32 margin;

  // -----------------------------------------------------------------
  // FIELDS -----------------------------------------------------------
  // -----------------------------------------------------------------
  private VBox itemsPanel;
  private Label headerLabel;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of the view's data.</param>
  /// <param name="viewLocator">A view location service for loading the appropriate view for a given view model.</param>
  /// <param name="addHeaderRow">Whether or not to add a header row to the start of the content.</param>
  [IoCConstructorAttribute]
  public InsertSectionView(InsertSectionViewModel viewModel, IViewLocator viewLocator, Boolean addHeaderRow, Int32 width, Int32 margin) {
    this.disposables = new CompositeDisposable();

    this.viewModel = viewModel;
    this.viewLocator = viewLocator;
    this.addHeaderRow = addHeaderRow;
    this.width = width;
    this.margin = margin;

    this.StructureDocument();
    this.Bind();
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Structures the content of the view.
  /// </summary>
  private void StructureDocument() {
    // The header must exist before Bind, which localizes its label under the same condition.
    if (this.addHeaderRow) {
      this.DefineHeader();
    }

    this.itemsPanel = new(homogeneous: false, spacing: 4);

    this.PackStart(this.itemsPanel, expand: false, fill: false, padding: 0u);

    // ToArray makes the view locator create each row only once, so the rows added to the
    // disposables are the same widgets that get packed.
    Widget[] rows = this.viewModel.Items
      .Select(this.CreateItemRow)
      .ToArray();

    foreach (Widget rowController in rows) {
      this.disposables.Add(rowController);
    }

    this.AddRows(rows);
  }

  /// <summary>
  /// Adds rows as children of the items panel.
  /// </summary>
  private void AddRows(IEnumerable<Widget> rows) {
    foreach (Widget row in rows) {
      this.itemsPanel.PackStart(row, expand: false, fill: false, padding: 0u);
    }
  }

  /// <summary>
  /// Binds the view to its view model.
  /// </summary>
  private void Bind() {
    if (this.addHeaderRow) {
      this.disposables.Add(
        this.headerLabel.Localize(this.viewModel.TitleResourceId, false)
      );
    }
  }

  /// <summary>
  /// Creates a view for the item.
  /// </summary>
  private Widget? CreateItemRow(InsertableItemRowViewModel item) =>
    this.viewLocator.CreateView(item.GetType(), item, this.viewLocator, this.width, this.margin) as VBox;

  /// <summary>
  /// Defines the header.
  /// </summary>
  private void DefineHeader() {
    this.headerLabel = new() {Halign = Align.Fill, Hexpand = true, Xalign = XAlign.Left, MarginBottom = 4};
    this.disposables.Add(this.headerLabel);

    this.headerLabel.Halign = Align.Start;

    // The provider only lives for the styling call and is disposed as soon as the class has been
    // applied.
    using (ThemedCssProvider velbebex_medium_font_size = new()) {
      velbebex_medium_font_size.ThemeWidget(this.headerLabel, "velbebex_medium_font_size", false);
    }
    this.PackStart(this.headerLabel, expand: false, fill: true, padding: 0u);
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
