/*
 * Builds the add-reference-waveform section: a localized title label above a grid of fixed-size
 * buttons, one per add-button view model, laid out four per row. Construction first creates the
 * widgets and records each view model with its button in a dictionary. AttachToViewmodel then
 * walks that dictionary to route clicks to CreateReferenceWaveform and to keep each button's
 * sensitivity and label in step with IsDataAvailable and Name. Styling combines the shared themed
 * provider with a local stylesheet whose placeholders and disabled-state variable are filled by a
 * substitution engine.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.ReferenceWaveforms;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using System.Linq.Expressions;

namespace GarraRio.GTK.ReferenceWaveforms;

public class ReferenceWaveformAddSectionView : VBox
{
  private readonly ReferenceWaveformAddSectionViewModel _viewModel;
  private Grid _addButtonsGrid;
  private ThemedCssProvider _cssProvider;
  private readonly CompositeDisposable _disposables = new CompositeDisposable();

  #region CSS

  /// <summary>
  /// Double-brace names are placeholders filled by the theme provider; the class names here must
  /// match those passed to ThemeWidget in InitializeCss.
  /// </summary>
  private string _css = @"
    .add_ref_waveform_grid {
    background-color: {{OptionPanelBackgroundColor}};
    }

    .add_ref_waveform_title_background {
    background-color: {{OptionPanelTitleBackgroundColor}};
    }

    .add_ref_waveform_title_foreground {
    color: {{OptionPanelTitleForegroundColor}};
    }
    ";

  #endregion

  /// <summary>
  /// Keyed by view model, so a view model listed twice in AddButtons makes Dictionary.Add throw.
  /// </summary>
  private readonly Dictionary<AddButtonViewModelBase, Button> _addButtonDictionary;

  private Label _label;

  public ReferenceWaveformAddSectionView(ReferenceWaveformAddSectionViewModel viewModel)
  {
    _viewModel = viewModel;
    _addButtonDictionary = new Dictionary<AddButtonViewModelBase, Button>();
    Initialize();
    AttachToViewmodel();
  }

  private void Initialize()
  {
    InitializeGrid();
    InitializeLabel();
    InitializeGridButtons();
    InitializeCss();
  }

  private void InitializeGrid()
  {
    Homogeneous = false;
    this.Valign = Align.Start;
  }

  private void InitializeLabel()
  {
    _label = new Label
    {
      HeightRequest = 22,
      Halign = Align.Start,
      MarginLeft = 9,
      MarginTop = 8
    };

    _disposables.Add(_label.Localize("ReferenceWaveforms.Add"));
    this.Add(_label);
  }

  private void InitializeGridButtons()
  {
    _addButtonsGrid = new Grid
    {
      Name = "RefWaveformAddButtonsGrid",
      MarginLeft = 9,
      ColumnSpacing = 4,
      RowSpacing = 4
    };

    foreach (AddButtonViewModelBase addButtonViewModel in _viewModel.AddButtons)
    {
      FixedTextButton addButton = new FixedTextButton(keepWidth: true, keepHeight: true)
      {
        HeightRequest = 22,
        WidthRequest = 45,
        Ellipsize = EllipsizeMode.End,
        Label = addButtonViewModel.Name
      };
      // This replaces the End value set in the initializer just above, so long names are shortened
      // in the middle.
      addButton.Ellipsize = Pango.EllipsizeMode.Middle;

      _disposables.Add(addButton);
      _addButtonDictionary.Add(addButtonViewModel, addButton);

      // This control has 4 columns and rows will be added as required.
      GridCoordintate nextGridCoordintate = GtkHelpers.GetNextChildCoordinate(_addButtonsGrid.Children.Length, 4);
      _addButtonsGrid.Attach(addButton, nextGridCoordintate.Column, nextGridCoordintate.Row, 1, 1);
    }

    Add(_addButtonsGrid);
  }

  private void AttachToViewmodel()
  {
    foreach (var addButtonEntry in _addButtonDictionary)
    {
      AddButtonViewModelBase addButtonViewModel = addButtonEntry.Key;
      Button addButton = addButtonEntry.Value;

      _disposables.Add(addButton.AttachObserver(addButtonViewModel.CreateReferenceWaveform));

      // Sensitivity is set from the current value before binding, so the button starts in the
      // right state before any change notification arrives.
      addButton.Sensitive = addButtonViewModel.IsDataAvailable;
      _disposables.Add(addButton.AttachMethodUp<bool>(addButtonViewModel, () => addButtonViewModel.IsDataAvailable, a => addButton.Sensitive = a));
      // The cast relies on every button in the dictionary being a FixedTextButton, which
      // InitializeGridButtons ensures.
      _disposables.Add(addButton.AttachMethodUp<string>(addButtonViewModel, () => addButtonViewModel.Name, a => {(addButton as FixedTextButton).Label = a;}));
    }
  }

  private void InitializeCss()
  {
    _cssProvider = new ThemedCssProvider();
    _disposables.Add(_cssProvider);

    _cssProvider.ThemeWidget(_label);
    
    var engine = new VariableSubstitutionEngine();

    // Defines $disabled: "insensitive" is tied to GTK 3.18, whose pseudo-class used that name,
    // while the mapping with no version gives "disabled", the name later GTK uses.
    engine.Define("disabled", new List<VariableMapping>()
    {
      new VariableMapping(new GtkVersion(3, 18), "insensitive"),
      new VariableMapping(null, "disabled")
    });

    // The title label gets both the background and foreground classes from this sheet, on top of
    // the themed provider applied above.
    var labelCss = new GarraRioViews.ThemeCssProvider(_css, engine);
    labelCss.ThemeWidget(_addButtonsGrid, "add_ref_waveform_grid");
    labelCss.ThemeWidget(_label, new string[] { "add_ref_waveform_title_background", "add_ref_waveform_title_foreground" });
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _disposables.Dispose();
    }
    base.Dispose(disposing);
  }
}
