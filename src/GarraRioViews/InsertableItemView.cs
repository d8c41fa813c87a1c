namespace GarraRioViews;

using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// The UI for an item that can be inserted into a formula.
/// </summary>
internal sealed class InsertableItemView: VBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly CompositeDisposable disposables;
  private readonly InsertableItemViewModel viewModel;
  private readonly Int32 width;

  // -----------------------------------------------------------------
  // FIELDS -----------------------------------------------------------
  // -----------------------------------------------------------------
  private FixedTextButton button;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of the view's data.</param>
  [IoCConstructorAttribute]
  public InsertableItemView(InsertableItemViewModel viewModel, Int32 width) {
    this.disposables = new CompositeDisposable();

    this.viewModel = viewModel;
    this.width = width;

    this.StructureDocument();
    this.Bind();

    // Invalidate runs after Bind so the button receives its current state from the freshly
    // attached observers.
    this.viewModel.Invalidate();
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Structures the layout of the view.
  /// </summary>
  private void StructureDocument() {
    // The height of 22 matches the empty cells, keeping every row of the grid a uniform height.
    this.button = new(keepWidth: true, keepHeight: true) { HeightRequest = 22, WidthRequest = this.width };
    this.disposables.Add(this.button);

    this.PackStart(this.button, expand: false, fill: false, padding: 0u);
  }

  /// <summary>
  /// Binds the view to the view model.
  /// </summary>
  private void Bind() {
    this.disposables.Add(
      this.button.Localize(() => ((FixedTextButton)this.button).Label, this.viewModel.DisplayedTextResourceId)
    );

    // Clicking the button runs the view model's Insert command; the subscription is released along
    // with the view.
    this.disposables.Add(
      this.button.AttachObserver(this.viewModel.Insert)
    );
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
