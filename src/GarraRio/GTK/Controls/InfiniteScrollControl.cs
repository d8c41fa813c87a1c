/*
 * Shows a horizontal strip of item views that scrolls over a longer list, creating views only up
 * to about what fits on screen. Items are grouped into columns of as many as fit vertically, and
 * the horizontal adjustment counts those columns. Its integer part gives the first visible item
 * index (HorizontalOffset), and its fraction becomes a pixel shift of the inner Gtk.Fixed within a
 * Gtk.Layout. Callers set ItemCount to size the scrollbar and pass the current view models to
 * UpdateCollection. They also listen to HorizontalOffsetChanged and SizeChanged. Each allocation
 * recomputes fit counts and scrollbar ranges before raising SizeChanged.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

namespace GarraRio.GTK.Controls
{
  public class InfiniteScrollControl<TViewModel> : Grid where TViewModel : ViewModelBase
  {
    private readonly Gtk.Fixed       _container;
    private readonly Gtk.Layout      _layout;
    private readonly HScrollbar      _horizontalScrollbar;
    private readonly VScrollbar      _verticalScrollbar;
    private readonly ScrollbarButton _incrementButton;
    private readonly ScrollbarButton _decrementButton;

    /// <summary>
    /// Resolved from the default IoC container when the control is built; it turns each view model
    /// into its view.
    /// </summary>
    private readonly IViewLocator    _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Owns the inner widgets, scrollbars, buttons and style provider, which are disposed together
    /// in Dispose.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];
    private int _columnsFit = 0;
    private int _rowsFit    = 0;
    private int _itemWidth;
    private int _itemHeight;

    /// <summary>
    /// Only a placeholder: the substitution engine set up in initializeScrollbarStyleProvider
    /// replaces {{$scrollbar}} with one of the two sheets below.
    /// </summary>
    private const string ScrollbarsTopCss = "\r\n{{$scrollbar}}\r\n";

    /// <summary>
    /// Sheet written with class-based scrollbar selectors; it is the candidate registered with
    /// GtkVersion 3.18.
    /// </summary>
    private const string ScrollbarsGtk318Css =
      "\r\n" +
      "@define-color ts_troughBackgroundColor {{ScrollerTrackNormalColor}};\r\n" +
      "@define-color ts_sliderNormalColor {{ScrollerThumbNormalColor}};\r\n" +
      "@define-color ts_sliderPressedColor {{ScrollerThumbPressedColor}};\r\n" +
      "\r\n" +
      ".ts_scrollbar.scrollbar,\r\n" +
      ".ts_scrollbar.scrollbar:hover {\r\n" +
      "  background-image: none;\r\n" +
      "  background-color: @ts_troughBackgroundColor;\r\n" +
      "  -GtkScrollbar-min-slider-length: {{$minSliderLength}}px;\r\n" +
      "  -GtkRange-slider-width: 16px;\r\n" +
      "}\r\n" +
      "\r\n" +
      ".ts_scrollbar.slider {\r\n" +
      "  background-image: none;\r\n" +
      "  background-color: @ts_sliderNormalColor;\r\n" +
      "}\r\n" +
      "\r\n" +
      ".ts_scrollbar.slider:hover {\r\n" +
      "  background-image: none;\r\n" +
      "  background-color: @ts_sliderPressedColor;\r\n" +
      "}\r\n";

    /// <summary>
    /// Sheet using scrollbar, trough and slider node selectors; it is registered without a version.
    /// </summary>
    private const string ScrollbarsCss =
      "\r\n" +
      "@define-color ts_troughBackgroundColor {{ScrollerTrackNormalColor}};\r\n" +
      "@define-color ts_sliderNormalColor {{ScrollerThumbNormalColor}};\r\n" +
      "@define-color ts_sliderPressedColor {{ScrollerThumbPressedColor}};\r\n" +
      "\r\n" +
      "scrollbar slider {\r\n" +
      "  border: 0px;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar.vertical slider {\r\n" +
      "  min-height: {{$minSliderLength}}px;\r\n" +
      "  min-width: 16px;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar.horizontal slider {\r\n" +
      "  min-height: 16px;\r\n" +
      "  min-width: {{$minSliderLength}}px;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar trough,\r\n" +
      "scrollbar trough:active {\r\n" +
      "  background-color: @ts_troughBackgroundColor;\r\n" +
      "  min-height: 16px;\r\n" +
      "  opacity: 1.0;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar.vertical trough{\r\n" +
      "  margin-left: 3px;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar.horizontal trough{\r\n" +
      "  margin-top: 3px;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar slider,\r\n" +
      "scrollbar .slider {\r\n" +
      "  background-color: @ts_sliderNormalColor;\r\n" +
      "}\r\n" +
      "\r\n" +
      "scrollbar slider:hover,\r\n" +
      "scrollbar .slider:hover {\r\n" +
      "  background-color: @ts_sliderPressedColor;\r\n" +
      "}\r\n";

    /// <summary>
    /// Width is an int divided by a double, so the fraction is kept. A 500-pixel width with
    /// 120-pixel items gives about 4.17 columns, which becomes the horizontal page size.
    /// </summary>
    private double HorizontalMultiplier => Math.Max(1d, Width / Math.Max(1d, ItemWidth));
    private double VerticalMultiplier   => Math.Max(1d, Height / Math.Max(1d, ItemHeight));
    /// <summary>
    /// Upper bound on created views. For example, 4.17 columns times the vertical multiplier
    /// rounded up (250/100 = 2.5 becomes 3) gives (int)12.5 = 12.
    /// </summary>
    private int    HorizontalRowSize    => (int)(HorizontalMultiplier * Math.Ceiling(VerticalMultiplier));
    private int    VerticalRowSize      => Math.Max(0, Width / Math.Max(1, ItemWidth));
    /// <summary>
    /// Never below 1, so the divisions by it in this class cannot divide by zero; a 250-pixel
    /// height with 100-pixel items gives 2 items per column.
    /// </summary>
    private int    VerticalItemsFit     => Math.Max(1, Height / Math.Max(1, ItemHeight));
    
    public event Action<int, int> SizeChanged;
    public event Action<int> HorizontalOffsetChanged;
    public event Action<int> VerticalOffsetChanged;

    /// <summary>
    /// HorizontalOffsetChanged is raised only when the value actually changes, so repeated scroll
    /// callbacks landing on the same column stay silent.
    /// </summary>
    public int HorizontalOffset
    {
      get => _horizontalOffset;
      set
      {
        if (_horizontalOffset == value) return;
        
        _horizontalOffset = value;
        HorizontalOffsetChanged?.Invoke(_horizontalOffset);
      }
    }

    public int VerticalOffset
    {
      get => _verticalOffset;
      set
      {
        if (_verticalOffset == value) return;
        
        _verticalOffset = value;
        VerticalOffsetChanged?.Invoke(_verticalOffset);
      }
    }

    /// <summary>
    /// Width is the whole grid's allocation, while Height is the layout's, which excludes the
    /// scrollbar strip below it.
    /// </summary>
    public new int Width  => AllocatedWidth;
    public new int Height => _layout.AllocatedHeight;

    public int ItemWidth
    {
      get => _itemWidth;
      set => _itemWidth = value;
    }
    
    public int ItemHeight
    {
      get => _itemHeight;
      set => _itemHeight = value;
    }
    
    /// <summary>
    /// Setting the count reconfigures the scrollbars at once and reports the (possibly clamped)
    /// offset; the item views themselves are not touched.
    /// </summary>
    public int ItemCount 
    { 
      get => _itemCount;
      set
      {
        _itemCount = value;
        RebalanceScrollbars();
        OnScrollValueChanged(null, null);
      }
    }

    /// <summary>
    /// Maps each view model to the view created for it; UpdateCollection diffs these keys against
    /// the incoming array.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<TViewModel, InfiniteScrollItem> _items        = [];
    private          int                                                                   _itemCount;
    private          int                                                                   _horizontalOffset;
    private          int                                                                   _verticalOffset;
    
    public InfiniteScrollControl(int itemWidth, int itemHeight)
    {
      Hexpand = true;
      Vexpand = true;
      Halign  = Align.Fill;
      Valign  = Align.Fill;

      ColumnHomogeneous = false;
      RowHomogeneous    = false;
      
      ItemWidth  = itemWidth;
      ItemHeight = itemHeight;
      
      _container = new Gtk.Fixed
      {
        Hexpand               = true,
        Vexpand               = true,
        Halign                = Align.Fill,
        Valign                = Align.Fill,
      };
      
      _disposables.Add(_container);

      _layout = new Gtk.Layout(null, null)
      {
        Hexpand               = true,
        Vexpand               = true,
        Halign                = Align.Fill,
        Valign                = Align.Fill,
      };
      
      // The Fixed holding the item views starts at the layout origin, and OnScrollValueChanged
      // moves it left and up by the fractional scroll amount.
      _layout.Put(_container, 0, 0);
      _disposables.Add(_layout);

      // Both adjustments start empty and get their ranges from RebalanceScrollbars.
      _horizontalScrollbar = new HScrollbar(new Gtk.Adjustment(0, 0, 0, 0, 0, 0))
      {
        Hexpand       = true,
        Vexpand       = false,
        HeightRequest = 16
      };
      _disposables.Add(_horizontalScrollbar);

      _horizontalScrollbar.Adjustment.ValueChanged += OnScrollValueChanged;

      // Wheel events anywhere on the control drive the horizontal bar.
      ScrollEvent += OnScroll;

      _verticalScrollbar = new VScrollbar(new Gtk.Adjustment(0, 0, 0, 0, 0, 0))
      {
        Hexpand = false,
        Vexpand = true
      };
      _disposables.Add(_verticalScrollbar);
      
      _verticalScrollbar.Adjustment.ValueChanged += OnScrollValueChanged;

      _decrementButton = new ScrollbarButton(16, 16, "IconsImages.Scrollbar_Decrement_alpha_64x64")
      {
        Hexpand = false,
        Vexpand = false,
        Valign  = Align.End
      };
      _disposables.Add(_decrementButton);
      _decrementButton.Clicked += OnPageLeftClicked;
      
      _incrementButton = new ScrollbarButton(16, 16, "IconsImages.Scrollbar_Increment_alpha_64x64")
      {
        Hexpand = false,
        Vexpand = false,
        Valign  = Align.End
      };
      _disposables.Add(_incrementButton);
      _incrementButton.Clicked += OnPageRightClicked;

      var horizScrollSidebar = new Grid();
      horizScrollSidebar.Attach(_decrementButton,         0, 0, 1, 1);
      horizScrollSidebar.Attach(_horizontalScrollbar, 1, 0, 1, 1);
      horizScrollSidebar.Attach(_incrementButton,         2, 0, 1, 1);
      
      // The content fills columns 0 to 1 and rows 0 to 1, the button-and-scrollbar strip spans row
      // 2, and the vertical scrollbar takes column 2.
      Attach(_layout,               0, 0, 2, 2);
      Attach(horizScrollSidebar,   0, 2, 2, 1);
      Attach(_verticalScrollbar,    2, 0, 1, 2);

      initializeScrollbarStyleProvider();
    }
    
    public void SetVerticalScrollBarValue(int offset)
    {
      // Turns an item offset into a bar value by dividing by the columns that fit across; offset 8
      // with 4 across gives 2.
      var index = offset / VerticalRowSize;
      _verticalScrollbar.Adjustment.Value = index;
    }

    /// <summary>
    /// Used by the page buttons to make the column holding the given item the first one shown,
    /// snapping to the ends when near them. It does nothing until the container has a width and the
    /// item width is positive.
    /// </summary>
    private void ScrollToFirstVisibleRowWithIndex(int index)
    {
      if(_container.AllocatedWidth < 1 || ItemWidth < 1) return;
      
      var barValue = RowIndexForItemIndex(index);
      var maxVisibleRow = TotalRows();

      // Setting Upper lets Gtk.Adjustment clamp the value to Upper minus PageSize, the last full
      // page. With 10 columns and a page of 4.17, any row from 5.83 on snaps there.
      if(barValue >= maxVisibleRow - HorizontalMultiplier)
      {
        _horizontalScrollbar.Adjustment.Value = _horizontalScrollbar.Adjustment.Upper;
        return;
      }
      
      // RowIndexForItemIndex is 1-based, so rows 0 and 1 both mean the first column.
      if(barValue <= 1)
      {
        _horizontalScrollbar.Adjustment.Value = 0;
        return;
      }
      
      _horizontalScrollbar.Adjustment.Value = barValue;
    }
    
    /// <summary>
    /// Puts the column holding the given item in the middle of the view. With row 5 of 10 and a
    /// page of 4.17, neither edge case applies, and the value becomes 5 − 2.58 = 2.42.
    /// </summary>
    public void ScrollToIndex(int index)
    {
      if(_container.AllocatedWidth < 1 || ItemWidth < 1) return;
      
      var rowIndex = RowIndexForItemIndex(index);
      var maxVisibleRow = TotalRows();

      if(rowIndex > maxVisibleRow - HorizontalMultiplier / 2) //Too far to the right
      {
        _horizontalScrollbar.Adjustment.Value = ItemCount - HorizontalMultiplier;
        return;
      }
      
      if(rowIndex < HorizontalMultiplier / 2) //Too far to the left
      {
        _horizontalScrollbar.Adjustment.Value = 0;
        return;
      }
      
      _horizontalScrollbar.Adjustment.Value = rowIndex - (HorizontalMultiplier + 1) /2;
    }

    /// <summary>
    /// Except yields distinct elements by the view models' default equality, so a view model listed
    /// twice gets a single view; ItemCount is not changed here.
    /// </summary>
    public void UpdateCollection(TViewModel[] collection)
    {
      var toAdd = collection.Except(_items.Keys).ToArray();
      var toRemove = _items.Keys.Except(collection).ToArray();
      
      // Removed first, so the views that go make room under the on-screen limit for the new ones.
      remove(toRemove);
      add(toAdd);
      RebalanceScrollbars();
      // The new views are laid out now: GTK does not reach them through the layout otherwise (the
      // strip stayed blank after the store shrank).
      QueueAllocate();
    }

    /// <summary>
    /// Each item's size setters reposition it through InfiniteScrollItem, and then the fit counts
    /// and scrollbar ranges are recomputed; SizeChanged is not raised here.
    /// </summary>
    public void SetItemSize(int width, int height)
    {
      ItemWidth = width;
      ItemHeight = height;
      foreach (var item in _items.Values) 
      {
        item.HeightRequest = ItemHeight;
        item.WidthRequest  = ItemWidth;
      }

      PerformSizeCalculations();
      RebalanceScrollbars();
    }

    /// <summary>
    /// Returns the 1-based column holding an item after clamping the index to 0..ItemCount−1. Index
    /// 4 with 2 per column becomes 5, and 5/2 = 2 with a remainder gives column 3. With ItemCount 0
    /// the index ends at 0, which gives column 1.
    /// </summary>
    private int RowIndexForItemIndex(int index)
    {
      if (index >= ItemCount) index = ItemCount - 1;
      if (index < 0) index = 0;
      index++;

      var rowIndex = 0;
      if (VerticalItemsFit > 0)
      {
        rowIndex = index / VerticalItemsFit;
        if (index % VerticalItemsFit > 0) rowIndex++;
      }

      return rowIndex;
    }

    /// <summary>
    /// Ceiling of ItemCount over items per column: 7 items at 2 per column give 4.
    /// </summary>
    private int TotalRows()
    {
      var rows = 0;
      if (VerticalItemsFit > 0)
      {
        rows = ItemCount / VerticalItemsFit;
        if (ItemCount % VerticalItemsFit > 0) rows++;
      }

      return rows;
    }

    /// <summary>
    /// Registers two candidate sheets for {{$scrollbar}}, one tagged with GTK 3.18, and a 20-pixel
    /// minimum slider length formatted with the invariant culture so no locale changes the number.
    /// The provider lives on in _disposables and themes both scrollbars with the ts_scrollbar
    /// class.
    /// </summary>
    private void initializeScrollbarStyleProvider()
    {
      var internalEngine        = new VariableSubstitutionEngine();

      internalEngine.Define("scrollbar", [
        new VariableMapping(new GtkVersion(3, 18), ScrollbarsGtk318Css), 
        new VariableMapping(null, ScrollbarsCss)
      ]);
      internalEngine.Define("minSliderLength", [
        new VariableMapping(null, 20.ToString(System.Globalization.CultureInfo.InvariantCulture)), 
      ]);
      
      var styleContext = new ThemeCssProvider(ScrollbarsTopCss, internalEngine);
      _disposables.Add(styleContext);

      styleContext.ThemeWidget(_horizontalScrollbar, ["ts_scrollbar"]);
      styleContext.ThemeWidget(_verticalScrollbar, ["ts_scrollbar"]);
    }
    
    /// <summary>
    /// The limit is checked once, before the loop. When enough views already exist the whole batch
    /// is skipped; otherwise each view is created, put at the container origin and sized. A view
    /// that is not an InfiniteScrollItem throws, which leaves the views created earlier in the
    /// batch in place.
    /// </summary>
    private void add(TViewModel[] toAdd)
    {
      if (_items.Count >= HorizontalRowSize) return;
    
      foreach (var item in toAdd)
      {
        var next = _viewLocator.CreateView(item.GetType(), [item]) as InfiniteScrollItem;
        if(next == null) throw new Exception("Items added to InfiniteScrollControl must be of type InfiniteScrollItem");
      
        _container.Put(next, 0, 0);
        next.SetSizeRequest(ItemWidth, ItemHeight);
        _items.Add(item, next);
      }
    }
    
    /// <summary>
    /// View models without a view are skipped; each view that is found leaves the map and the
    /// container before it is disposed.
    /// </summary>
    private void remove(TViewModel[] toRemove)
    {
      foreach (var item in toRemove)
      {
        if(!_items.TryGetValue(item, out var next)) continue;
        
        _items.Remove(item);
        _container.Remove(next);
        next.Dispose();
      }
    }

    /// <summary>
    /// The horizontal handler is detached while Configure runs, so a clamped value does not
    /// re-enter OnScrollValueChanged; the ItemCount setter calls that handler explicitly
    /// afterwards.
    /// </summary>
    private void RebalanceScrollbars()
    {
      _horizontalScrollbar.Adjustment.ValueChanged -= OnScrollValueChanged;

      double totalRows = Math.Ceiling((double)ItemCount / (double)VerticalItemsFit);
      // VerticalRowSize is 0 before the first allocation (an infinite upper).
      double totalCols = Math.Ceiling((double)ItemCount / (double)Math.Max(1, VerticalRowSize));
      var hbar = _horizontalScrollbar.Adjustment;
      var vbar = _verticalScrollbar.Adjustment;

      // A step of 1 moves one column per wheel notch, while the page size and page increment are
      // the fractional number of columns that fit.
      hbar.Configure(hbar.Value, 0, totalRows, 1, HorizontalMultiplier, HorizontalMultiplier);
      vbar.Configure(vbar.Value, 0, totalCols, 1, VerticalMultiplier, VerticalMultiplier);

      // The strip and its buttons show only when there are more columns than fit. For example, 7
      // items at 2 per column give 4 columns, which is under a page of 4.17, so the strip hides.
      // The vertical scrollbar is hidden in every case.
      bool hvisible = hbar.Upper > hbar.PageSize;

      _horizontalScrollbar.Visible = hvisible;
      _decrementButton.Visible     = hvisible;
      _incrementButton.Visible     = hvisible;
      _verticalScrollbar.Visible   = false;
      
      _horizontalScrollbar.Adjustment.ValueChanged += OnScrollValueChanged;
    }

    /// <summary>
    /// Also called with null arguments from the ItemCount setter. A value of 3.4 with 120-pixel
    /// items shifts the container 48 pixels left and sets HorizontalOffset to 3 × 2 = 6, the index
    /// of the first visible item.
    /// </summary>
    private void OnScrollValueChanged(object _, EventArgs __)
    {
      var hbar = _horizontalScrollbar.Adjustment;
      var vbar = _verticalScrollbar.Adjustment;

      var itemX = (int)(hbar.Value % 1 * ItemWidth);
      var itemY = (int)(vbar.Value % 1 * ItemHeight);

      _layout.Move(_container, -itemX, -itemY);

      HorizontalOffset = (int)hbar.Value * VerticalItemsFit;
      VerticalOffset = (int)vbar.Value * VerticalRowSize;
      
      // Increment goes insensitive once the last page is reached, and decrement goes insensitive
      // at zero.
      var keepIncrementing = hbar.Value < hbar.Upper - hbar.PageSize;
      var keepDecrementing = hbar.Value > 0;
      
      _incrementButton.Sensitive = keepIncrementing;
      _decrementButton.Sensitive = keepDecrementing;
    }

    /// <summary>
    /// Wheel up and right both move forward one step, while down and left move back; any other
    /// direction, such as smooth scrolling, is ignored.
    /// </summary>
    private void OnScroll(object _, ScrollEventArgs e)
    {
      switch (e.Event.Direction)
      {
        default:
          return;
        
        case Gdk.ScrollDirection.Up:
        case Gdk.ScrollDirection.Right:
          _horizontalScrollbar.Value += _horizontalScrollbar.Adjustment.StepIncrement;
          break;
            
        case Gdk.ScrollDirection.Down:
        case Gdk.ScrollDirection.Left:
          _horizontalScrollbar.Value -= _horizontalScrollbar.Adjustment.StepIncrement;
          break;
      }
    }

    /// <summary>
    /// Caches the counts that SizeChanged reports: whole columns across plus two, and items per
    /// column.
    /// </summary>
    private void PerformSizeCalculations()
    {
      if (VerticalRowSize + 2 == _columnsFit && VerticalItemsFit == _rowsFit)
      {
        return;
      }
      
      _columnsFit = VerticalRowSize + 2;
      _rowsFit    = VerticalItemsFit;
    }

    /// <summary>
    /// Pages back by a full screen of items. Offset 6 minus 4 × 2 gives −2, which
    /// RowIndexForItemIndex clamps to column 1, so the bar goes to 0.
    /// </summary>
    private void OnPageLeftClicked(object _, EventArgs __)
    {
      var newBarValue = HorizontalOffset - (VerticalRowSize * VerticalItemsFit);
      ScrollToFirstVisibleRowWithIndex(newBarValue);
    }

    /// <summary>
    /// Pages forward by one column fewer than fit: offset 6 plus 3 × 2 gives item 12, which is in
    /// column 7.
    /// </summary>
    private void OnPageRightClicked(object _, EventArgs __)
    {
      var newBarValue = HorizontalOffset + (VerticalRowSize - 1) * VerticalItemsFit;
      
      ScrollToFirstVisibleRowWithIndex(newBarValue);
    }

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
      // This first pass sets the allocations that Width and Height read before the fit counts and
      // ranges are recomputed.
      base.OnSizeAllocated(allocation);

      PerformSizeCalculations();
      RebalanceScrollbars();
      
      SizeChanged?.Invoke(_columnsFit, _rowsFit);
      // The listeners place the items for the new size; they are laid out in this pass too (the
      // strip kept the old places, its last thumbnail cut off at the end).
      base.OnSizeAllocated(allocation);
    }
    
    /// <summary>
    /// Child views are removed and disposed one at a time, then the handlers are detached and the
    /// owned widgets disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        while (_container.Children.Length != 0)
        {
          var next = _container.Children.First();
          _container.Remove(next);
          next.Dispose();
        }

        _horizontalScrollbar.Adjustment.ValueChanged -= OnScrollValueChanged;
        _verticalScrollbar.Adjustment.ValueChanged   -= OnScrollValueChanged;
        ScrollEvent -= OnScroll;
        _disposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
