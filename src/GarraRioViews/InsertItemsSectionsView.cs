namespace GarraRioViews;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

/// <summary>
/// The sections of items that the user can insert into a maths channel formula.
/// </summary>
internal sealed class InsertItemsSectionsView: VBox
{
  // -----------------------------------------------------------------
  // READONLY FIELDS --------------------------------------------------
  // -----------------------------------------------------------------
  private readonly CompositeDisposable disposables;
  private readonly IViewLocator viewLocator;
  private readonly SectionsContainerViewModel viewModel;

  // -----------------------------------------------------------------
  // CONSTRUCTORS + FINALIZER -----------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Initialises the view.
  /// </summary>
  /// <param name="viewModel">The view model to use as the source of the view's data.</param>
  /// <param name="viewLocator">A view location service for loading the appropriate view for a given view model.</param>
  [IoCConstructorAttribute]
  public InsertItemsSectionsView(SectionsContainerViewModel viewModel, IViewLocator viewLocator) {
    this.disposables = new CompositeDisposable();

    this.viewModel = viewModel;
    this.viewLocator = viewLocator;

    this.StructureDocument();
  }

  // -----------------------------------------------------------------
  // METHODS ----------------------------------------------------------
  // -----------------------------------------------------------------

  /// <summary>
  /// Structures the view.
  /// </summary>
  private void StructureDocument() {
    // Add the core sections.
    var sections = new VBox();
    // Core sections are packed into their own box ahead of the advanced sections, so they always
    // come first.
    this.AddSections(this.viewModel.Sections, sections);
    this.PackStart(sections, false, false, 0u);

    // Add the advanced sections.
    var advancedSections = new VBox();
    this.AddSections(this.viewModel.AdvancedSections, advancedSections);
    PackStart(advancedSections, expand: false, fill: false, padding: 0u);
  }

  private void AddSections(IEnumerable<InsertSectionViewModel> source, VBox panel) {
    foreach (Widget widget in source.Select(this.CreateSection)) {
      panel.PackStart(widget, expand: false, fill: true, padding: 0u);
    }
  }

  /// <summary>
  /// Collapsible sections go into an expander with a title, others are created directly through the
  /// view locator; the two paths pass different width and margin values.
  /// </summary>
  private Widget CreateSection(InsertSectionViewModel viewModel) {
    Widget? widget;

    if (viewModel.Collapsible) {
      widget = new SubViewExpander(new ViewModelBase[] { viewModel }, viewModel.TitleResourceId, false, this.viewLocator, false, 74, 5);
    }
    else {
      widget = this.viewLocator.CreateView(viewModel.GetType(), viewModel, this.viewLocator, true, 45, 8) as Widget;
    }

    // A null view is left out of the margin, alignment and disposal setup, yet it is still
    // returned and passed on to PackStart.
    if (widget is not null) {
      widget.MarginTop = 17;
      widget.Halign = Align.Start;
      this.disposables.Add(widget);
    }

    return widget!;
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
