/*
 * Builds the serial-decoding table screen: a toolbar row of sub-views, an optional filter
 * collection, and a scrollable TreeView driven by a TableBackend that is fetched by the view
 * model's MemberId. Each sub-view is created through the IoC view locator from its own view model,
 * with an empty EventBox or Box standing in when that view model is null. Every created widget,
 * the theme provider and the font-size subscription are tracked in one composite disposable. On
 * each size allocation the toolbar is compacted one step at a time when it does not fit, and
 * restored step by step as width returns. The first usable allocation also sends a height ratio to
 * the view model.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Linq;
using Gdk;
using Gtk;
using Pango;
using Velbebex.Interfaces.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio.Reactive.SerialDecoding.ErrorColor.Options;
using Velbebex.GarraRio.Reactive.SerialDecoding.Protocol.Options;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.GarraRio.SerialDecoding.Helpers;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Table;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.SerialDecoding.Table;
using GarraRio.GTK.SerialDecoding.Table.Controls;

namespace GarraRioViews;
#region Main View

internal sealed class SerialDecodingTableView : Grid
{
  #region Variables

  /// <summary>
  /// Subtracted from the allocated width to give the top-row grid's width request. For example, a
  /// 600 px allocation gives 595.
  /// </summary>
  private const int _topRowGridOffsetWidth = 5;

  /// <summary>
  /// Styles the view background (view_content), the tree view (tv), its column headers and its
  /// buttons. The insensitive state gives cells the error foreground colour.
  /// </summary>
  private const string CSS = @"
@define-color tv_fg {{SerialDecodingTableCellNormalForegroundColor}};
@define-color tv_grid_lines {{SerialDecodingTableGridColor}};

@define-color tv_fg_hover {{SerialDecodingTableCellHoverForegroundColor}};
@define-color tv_bg_hover {{SerialDecodingTableCellHoverBackgroundColor}};

@define-color tv_fg_selected {{SerialDecodingTableCellSelectedForegroundColor}};
@define-color tv_bg_selected {{SerialDecodingTableCellSelectedBackgroundColor}};

@define-color tv_fg_error {{SerialDecodingTableCellErrorForegroundColor}};

@define-color tv_header_fg {{SerialDecodingTableColumnHeaderNormalForegroundColor}};
@define-color tv_header_bg {{SerialDecodingTableColumnHeaderNormalBackgroundColor}};

@define-color tv_header_fg_hover {{SerialDecodingTableColumnHeaderHoverForegroundColor}};
@define-color tv_header_bg_hover {{SerialDecodingTableColumnHeaderHoverBackgroundColor}};

@define-color tv_header_fg_active {{SerialDecodingTableColumnHeaderPressedForegroundColor}};
@define-color tv_header_bg_active {{SerialDecodingTableColumnHeaderPressedBackgroundColor}};

.view_content {
  background-color: {{OptionPanelBackgroundColor}};
  padding-left: 2px;
  padding-right: 2px;
}

treeview,
.tv {
  font-size: {{$mediumFont}};
  color: @tv_fg;
  background-color: transparent;
  border-left: 1px solid @tv_grid_lines;
  border-top: 0px solid transparent;
  border-right: 0px solid transparent;
  border-bottom: 1px solid @tv_grid_lines;
}

treeview:hover,
.tv:hover {
  color: @tv_fg_hover;
  background: @tv_bg_hover;
}

treeview:selected,
.tv:selected {
  color: @tv_fg_selected;
  background: @tv_bg_selected;
}

treeview:insensitive,
.tv:insensitive {
  color: @tv_fg_error;
}

.tv_header {
  background-image: none;
  background-color: @tv_header_bg;
  color: @tv_header_fg;
  border: 1px solid @tv_grid_lines;
  border-left: 0px;
}

.tv_header:hover {
  background-image: none;
  background-color: @tv_header_bg_hover;
  color: @tv_header_fg_hover;
}

.tv_header:active {
  background-image: none;
  background-color: @tv_header_bg_active;
  color: @tv_header_fg_active;
}

button,
button:active,
.button,
.button:active {
    border-radius: 0;
    border-width: 1px 0px 0px 1px;
    border-image: none;
    border: 1px solid @tv_grid_lines;
}

button,
.button {
  background-image: none;
  background: @tv_header_bg;
  color: @tv_header_fg;
  border: 1px solid @tv_grid_lines;
  border-right: 0px;
  padding: 4px;
}

button:hover,
.button:hover {
  background-image: none;
  background: @tv_header_bg_hover;
  color: @tv_header_fg_hover;
}

button:active,
.button:active {
  background-image: none;
  background: @tv_header_bg_active;
  color: @tv_header_fg_active;
}
";

  private readonly CompositeDisposable _compositeDisposable = [];
  private ThemedSlider _contentsBgGrid;
  private readonly SerialDecodingTableViewModel _serialDecodingTableViewModel;
  private TreeView _tableView;
  private readonly ThemeCssProvider _themeController;
  /// <summary>
  /// Resolved from the IoC container while fields are initialised, so the locator is available
  /// before the constructor body runs.
  /// </summary>
  private readonly IViewLocator _viewLocator =
    VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
  private readonly TableBackendStore _tableBackendStore =
    VelbebexIoC.Default.Resolve<TableBackendStore>(VelbebexIoC.DefaultInstanceName);
  /// <summary>
  /// A stack of top-row grid widths, with one width pushed each time the toolbar is compacted a
  /// step. SizeChanged removes the last entry when it undoes a step.
  /// </summary>
  private readonly IList<int> _buttonGroupScrollLocSizes = new List<int>();
  /// <summary>
  /// Null when the store returns something that is not a TableBackend. In that case the constructor
  /// builds nothing.
  /// </summary>
  private readonly TableBackend? _tableBackend;
  private FontSizeSelector _serialDecodingFontSizeView;
  private Grid _contentsView;
  private Grid _topRowGrid;
  private Box _buttonGroupScrollLoc;
  /// <summary>
  /// Set once the height ratio has been sent, so the ratio goes out only on the first usable
  /// allocation.
  /// </summary>
  private bool _hasResized;
  /// <summary>
  /// True while the labels of the ThemedImageLabelButton instances are collapsed, which is the
  /// first compaction step.
  /// </summary>
  private bool _isIconButtonDisplayed;
  /// <summary>
  /// True while the contents view is hidden, which is the second compaction step. It is only set
  /// once the first step is already active.
  /// </summary>
  private bool _isOnlyExportButtonDisplayed;

  #endregion

  #region Constructors

  public SerialDecodingTableView(SerialDecodingTableViewModel viewModel)
  {
    _serialDecodingTableViewModel = viewModel;


    // Without a table backend the constructor returns early, leaving every view field unset and no
    // observers registered; OnSizeAllocated then only allocates the base.
    _tableBackend = _tableBackendStore.GetOrCreateTableBackend(_serialDecodingTableViewModel.MemberId) as TableBackend;
    if (_tableBackend == null) return;

    //init members
    _themeController = new ThemeCssProvider(CSS, null);
    _compositeDisposable.Add(_themeController);

    //Setup View
    InitializeView();

    //Add Observers
    RegisterObservers();
    //Request a new View
    _serialDecodingTableViewModel.Invalidate();
  }

  #endregion

  #region Methods

  private void InitializeView()
  {
    Halign = Align.Fill;
    Valign = Align.Fill;

    // FixedHeightMode lets the tree view assume that all rows share one height. Built-in grid
    // lines are off, and the tv CSS class draws borders instead.
    _tableView = new TreeView
    {
      Halign = Align.Fill,
      Valign = Align.Fill,
      Vexpand = true,
      Hexpand = true,
      RulesHint = true,
      FixedHeightMode = true,
      EnableGridLines = TreeViewGridLines.None
    };


    // Gives the backend the tree view to drive, together with a properties resolver that shares
    // this view's theme provider.
    _tableBackend.SetTreeViewControls(_tableView,
      new SerialDecodingTablePropertiesResolver(_tableView, _themeController));


    _contentsBgGrid = new ThemedSlider(true, true, false)
      { Fade = false, MarginTop = 5 };
    _compositeDisposable.Add(_contentsBgGrid);
    _contentsBgGrid.Add(_tableView);


    _topRowGrid = CreateTopRowGrid();


    // The Layout places the toolbar grid at 0,0 with a fixed height of 49 px and does not expand
    // vertically. The grid's width is set explicitly in OnSizeAllocated.
    Gtk.Layout _layout = new(null, null)
    {
      Valign = Align.Fill,
      Halign = Align.Fill,
      Vexpand = false,
      Hexpand = true,
      HeightRequest = 49
    };
    Widget _filterCollectionViewLocation = GetFilterCollectionView();


    _layout.Put(_topRowGrid, 0, 0);
    // Rows from top to bottom: 0 holds the toolbar layout, 1 the filter collection, and 2 the
    // table slider.
    Attach(_layout, 0, 0, 1, 1);
    Attach(_filterCollectionViewLocation, 0, 1, 1, 1);
    Attach(_contentsBgGrid, 0, 2, 1, 1);


    ThemeWidgets();


    ShowAll();
  }

  private Grid CreateTopRowGrid()
  {
    Grid _topRowGrid = new()
    {
      MarginTop = 27,
      MarginBottom = 5,
      MarginRight = 5,
      ColumnSpacing = 8,
      Halign = Align.Fill,
      Valign = Align.Start,
      Vexpand = false
    };

    Widget _exportDataView = GetExportDataView();
    Widget _lookUpView = GetLookUpView();
    Widget _serialDecodeSettingsView = GetSerialDecodeSettingsViewModel();
    _serialDecodingFontSizeView = GetSerialDecodingFontSizeView();
    _contentsView = GetContentsView();
    Widget _filterAddView = GetFilterAddView();
    Widget _tableSearchView = GetTableSerachView();
    // This box expands horizontally and has nothing added to it, so it pushes the filter-add and
    // search views to the right end of the row.
    _buttonGroupScrollLoc = new Box(Orientation.Horizontal, 0) { Hexpand = true };


    // Columns from left to right: export, lookup, settings, font size, contents, spacer, filter
    // add, search.
    _topRowGrid.Attach(_exportDataView, 0, 0, 1, 1);
    _topRowGrid.Attach(_lookUpView, 1, 0, 1, 1);
    _topRowGrid.Attach(_serialDecodeSettingsView, 2, 0, 1, 1);
    _topRowGrid.Attach(_serialDecodingFontSizeView, 3, 0, 1, 1);
    _topRowGrid.Attach(_contentsView, 4, 0, 1, 1);
    _topRowGrid.Attach(_buttonGroupScrollLoc, 5, 0, 1, 1);
    _topRowGrid.Attach(_filterAddView, 6, 0, 1, 1);
    _topRowGrid.Attach(_tableSearchView, 7, 0, 1, 1);


    return _topRowGrid;
  }

  private Widget GetTableSerachView()
  {
    // Unlike the other getters, this one keeps a located view only when it is a
    // SerialDecodingTableSearchView. Any other type, or a missing locator, yields null.
    Widget? _tableSearchView = _serialDecodingTableViewModel.TableSearchViewModel != null
      ? _viewLocator?.CreateView(_serialDecodingTableViewModel.TableSearchViewModel.GetType(),
        _serialDecodingTableViewModel.TableSearchViewModel) as SerialDecodingTableSearchView
      : new EventBox();
    if (_tableSearchView != null)
    {
      _tableSearchView.Hexpand = false;
      _tableSearchView.Valign = Align.Start;
      _compositeDisposable.Add(_tableSearchView);
    }


    return _tableSearchView;
  }

  private Widget GetFilterAddView()
  {
    // The condition is reversed compared with the other getters, but the result is the same: an
    // EventBox when there is no view model, otherwise the located widget.
    Widget? _filterAddView = _serialDecodingTableViewModel.FilterAddViewModel == null
      ? new EventBox()
      : _viewLocator?.CreateView(_serialDecodingTableViewModel.FilterAddViewModel.GetType(),
          _serialDecodingTableViewModel.FilterAddViewModel) as
        Widget;
    if (_filterAddView != null)
    {
      _filterAddView.Hexpand = false;
      _filterAddView.Valign = Align.Start;
      _compositeDisposable.Add(_filterAddView);
    }


    return _filterAddView;
  }

  private Grid GetContentsView()
  {
    // Passes false as the third argument to CreateView, and keeps the result only if it is a Grid.
    // SizeChanged hides and shows this grid during compaction, and it is fixed at 126 px wide.
    Grid? _contentsView = _viewLocator?.CreateView(_serialDecodingTableViewModel.ContentsViewModel.GetType(),
      _serialDecodingTableViewModel.ContentsViewModel, false) as Grid;
    if (_contentsView != null)
    {
      _contentsView.WidthRequest = 126;
      _contentsView.Hexpand = false;
      _contentsView.Valign = Align.Start;
      _compositeDisposable.Add(_contentsView);
    }

    return _contentsView;
  }

  private FontSizeSelector GetSerialDecodingFontSizeView()
  {
    // Kept only if the located view is a FontSizeSelector, which is the concrete type stored in
    // the field.
    FontSizeSelector? _serialDecodingFontSizeView =
      _viewLocator?.CreateView(_serialDecodingTableViewModel.TableFontSizeViewModel.GetType(),
        _serialDecodingTableViewModel.TableFontSizeViewModel) as FontSizeSelector;
    if (_serialDecodingFontSizeView != null)
    {
      _serialDecodingFontSizeView.Hexpand = false;
      _serialDecodingFontSizeView.Valign = Align.Start;
      _compositeDisposable.Add(_serialDecodingFontSizeView);
    }

    return _serialDecodingFontSizeView;
  }

  private Widget GetSerialDecodeSettingsViewModel()
  {
    Widget? _serialDecodeSettingsView =
      _viewLocator?.CreateView(_serialDecodingTableViewModel.SerialDecodingFieldsViewModel.GetType(),
        _serialDecodingTableViewModel.SerialDecodingFieldsViewModel) as Widget;
    if (_serialDecodeSettingsView != null)
    {
      _serialDecodeSettingsView.Hexpand = false;
      _serialDecodeSettingsView.Valign = Align.Start;
      _compositeDisposable.Add(_serialDecodeSettingsView);
    }

    return _serialDecodeSettingsView;
  }

  private Widget GetLookUpView()
  {
    Widget? _lookUpView = _serialDecodingTableViewModel.SerialDecodingLookupViewModel != null
      ? _viewLocator?.CreateView(_serialDecodingTableViewModel.SerialDecodingLookupViewModel.GetType(),
          _serialDecodingTableViewModel.SerialDecodingLookupViewModel) as
        Widget
      : new EventBox();
    if (_lookUpView != null)
    {
      // Unlike its siblings, the lookup view keeps its own Hexpand setting.
      _compositeDisposable.Add(_lookUpView);

      _lookUpView.Valign = Align.Start;
    }


    return _lookUpView;
  }

  private Widget GetExportDataView()
  {
    Widget? _exportDataView = _serialDecodingTableViewModel.ExportDataViewModel != null
      ? _viewLocator?.CreateView(_serialDecodingTableViewModel.ExportDataViewModel.GetType(),
        _serialDecodingTableViewModel.ExportDataViewModel) as Widget
      : new EventBox { WidthRequest = 93 };
    if (_exportDataView != null)
    {
      _exportDataView.Hexpand = false;
      _exportDataView.Valign = Align.Start;
      _compositeDisposable.Add(_exportDataView);
    }


    return _exportDataView;
  }

  private Widget GetFilterCollectionView()
  {
    Widget? _filterCollectionViewLocation = _serialDecodingTableViewModel.FilterCollectionViewModel != null
      ? _viewLocator?.CreateView(_serialDecodingTableViewModel.FilterCollectionViewModel.GetType(),
        _serialDecodingTableViewModel.FilterCollectionViewModel) as Widget
      : new Box(Orientation.Horizontal, 0);
    if (_filterCollectionViewLocation != null)
    {
      _filterCollectionViewLocation.Valign = Align.Start;

      _compositeDisposable.Add(_filterCollectionViewLocation);
    }


    return _filterCollectionViewLocation;
  }

  private void ThemeWidgets()
  {
    _themeController.ThemeWidget(this, "view_content");
    _themeController.ThemeWidget(_tableView, "tv");
  }

  private void RegisterObservers()
  {
    // SetTableFontSize is attached to the TableFontSize property. The subscription is disposed
    // together with the view.
    _compositeDisposable.Add
    (
      _serialDecodingTableViewModel.AttachMethodUp
      (
        () => _serialDecodingTableViewModel.TableFontSize,
        SetTableFontSize
      )
    );
  }


  /// <summary>
  /// Maps a font option to a point size. For example, XLarge gives 10, and any unlisted value falls
  /// back to 8, the same as Large.
  /// </summary>
  private int GetFontSizeFromOption(AvailableFontOptions fontSizeOption)
  {
    return fontSizeOption switch
    {
      AvailableFontOptions.Small => 5,
      AvailableFontOptions.Medium => 6,
      AvailableFontOptions.Large => 8,
      AvailableFontOptions.XLarge => 10,
      AvailableFontOptions.XxLarge => 12,
      _ => 8
    };
  }


  /// <summary>
  /// Keeps the family from the tree view's normal-state font and replaces only the size. For
  /// example, family "Sans" with Medium builds "Sans, 6".
  /// </summary>
  private void SetTableFontSize(AvailableFontOptions tableFontSize)
  {
    int _fontSize = GetFontSizeFromOption(tableFontSize);

    FontDescription _fontDescription = _tableView.StyleContext.GetFont(StateFlags.Normal);
    FontDescription _changedFontDescription =
      FontDescription.FromString($"{_fontDescription.Family}, {_fontSize}");

    _tableView.OverrideFont(_changedFontDescription);
  }

  #region Size Allocated Event & Methods

  protected override void OnSizeAllocated(Gdk.Rectangle allocation)
  {
    // Before InitializeView has run, which includes the case with no backend, only the base
    // allocation happens.
    if (_topRowGrid == null) { base.OnSizeAllocated(allocation); return; }
    // Set before the base allocation, so the grid inside the Layout gets the new width in this
    // same pass.
    _topRowGrid.WidthRequest =
      allocation.Width - _topRowGridOffsetWidth;

    base.OnSizeAllocated(allocation);

    // Runs after the base allocation, so _topRowGrid.AllocatedWidth already reflects this pass.
    SizeChanged(allocation.Width);

    if (_hasResized)
    {
      return;
    }


    // The ratio is 162 divided by the allocated height, so a height of 324 px sends 0.5. Heights
    // of exactly 162 or 1 are skipped and tried again on a later allocation, and a height of zero
    // or less sends 0.
    int HEIGHT_DIVISOR = 162;


    if (HEIGHT_DIVISOR == AllocatedHeight ||
        AllocatedHeight == 1)
    {
      return;
    }

    // The flag is set before Execute, so a reallocation during the command returns early and the
    // ratio is not sent twice.
    _hasResized = true;
    double _ratio = AllocatedHeight > 0 ? HEIGHT_DIVISOR / (double)AllocatedHeight : 0;

    _serialDecodingTableViewModel.RatioChangeRequest.Execute(_ratio);
  }

  /// <summary>
  /// Moves the toolbar one step per call. When space is short, the first call collapses every
  /// ThemedImageLabelButton label and the next hides the contents view; each of these calls, and
  /// any further short call, pushes the grid's width. When space is enough, the most recent step is
  /// undone in reverse order: contents first, then labels.
  /// </summary>
  private void SizeChanged(int width)
  {
    // The toolbar fits when its natural width does: the Layout gives the grid only its minimum
    // width, at which the button texts wrap mid-word and are cut off ("Column-").
    _topRowGrid.GetPreferredWidth(out _, out int naturalWidth);
    if (width >= naturalWidth)
    {
      // Nothing is undone when no width has been recorded, or when the grid is no wider than the
      // width recorded at the last step. For example, with 480 recorded and the grid at 480, the
      // toolbar stays compact.
      if (_buttonGroupScrollLocSizes.Count < 1 ||
          _topRowGrid.AllocatedWidth <=
          _buttonGroupScrollLocSizes.LastOrDefault())
      {
        return;
      }

      if (_isOnlyExportButtonDisplayed)
      {
        _isOnlyExportButtonDisplayed = false;
        _contentsView.Visible = true;
        // Reallocating with the current Allocation runs OnSizeAllocated again, so the next undo
        // can be checked immediately.
        SizeAllocate(Allocation);
      }
      else if (_isIconButtonDisplayed)
      {
        _isIconButtonDisplayed = false;
        // ToArray takes a snapshot of the children before their labels change.
        foreach (ThemedImageLabelButton image in _topRowGrid.Children
                                                                        .OfType<ThemedImageLabelButton>()
                                                                        .ToArray())
        {
          image.RestoreLabel();
        }

        SizeAllocate(Allocation);
      }

      // Removes the recorded width that matches the step just undone.
      _buttonGroupScrollLocSizes.Remove(_buttonGroupScrollLocSizes.LastOrDefault());
      return;
    }
    else if (!_isIconButtonDisplayed)
    {
      _isIconButtonDisplayed = true;
      foreach (ThemedImageLabelButton image in _topRowGrid.Children.OfType<ThemedImageLabelButton>()
                                                                      .ToArray())
      {
        image.CollapseLabel();
      }
    }
    else if (!_isOnlyExportButtonDisplayed)
    {
      _isOnlyExportButtonDisplayed = true;
      _contentsView.Visible = false;
    }

    // Records the width at which this step was taken. The grid must grow past this width before
    // SizeChanged undoes the step.
    _buttonGroupScrollLocSizes.Add(_topRowGrid.AllocatedWidth);
    SizeAllocate(Allocation);
  }

  #endregion

  #region Dispose

  /// <summary>
  /// Disposing the composite releases every sub-view, the slider, the theme provider and the
  /// font-size subscription that were collected during construction.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _compositeDisposable.Dispose();
    }

    base.Dispose(disposing);
  }

  #endregion

  #endregion
}

#endregion
