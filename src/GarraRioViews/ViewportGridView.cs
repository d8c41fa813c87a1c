using Gdk;
using GLib;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Events;
using Velbebex.Services.Converters;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Helpers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Events;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Collections.Specialized;
using System.Collections.Generic;
using Gdk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.FeatureFlagging;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Viewports.Grids;
using static GarraRio.GTK.Helpers.Definitions.Dimensions;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;
namespace GarraRioViews;
internal sealed class ViewportGridView : Grid
{
    //Members
    
    private readonly ViewportGridViewModel _viewportGridViewModel;
    private readonly CompositeDisposable _disposables = [];
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly IEventPublisher _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName);
    private readonly Dictionary<ViewportViewModel, Widget> _viewModelToViewDictionary = [];
    private readonly Dictionary<ViewportGridSplitterViewModel, ViewportGridSplitterView> _splitterViewModelToViewDictionary = [];
    private bool _isResizing = false;
    private Layout _viewportLayout;
    private Layout _splitterLayout;
    private ViewportSplitter _preResizeViewportSplitter;
    private ViewportSplitter _postResizeViewportSplitter;
    private readonly int MinimumViewportHeightRatio;

    //Constructor

    /// <summary>
    /// Custom <see cref="Grid"/> for containing GTK viewports.
    /// This is used in conjunction with its ViewModel to manage the viewports and their splitters.
    /// Supports the use of both vertical and horizontal splitters.
    /// </summary>
    /// <param name="viewportGridViewModel">The viewport grid's ViewModel</param>
    public ViewportGridView(ViewportGridViewModel viewportGridViewModel)
    {
        // The minimum height multiplier comes from a feature flag and falls back to 4 when the
        // value is missing or not an integer.
        if (!int.TryParse(FeatureFlag.GetValue("ViewportGridRows"), out MinimumViewportHeightRatio))
        {
            MinimumViewportHeightRatio = 4;
        }

        _viewportGridViewModel = viewportGridViewModel;
        Initialise();
        ListenForViewportsChanges();
        // Invalidate runs after the listeners are attached, so any collection changes it raises
        // are handled.
        _viewportGridViewModel.Invalidate();
    }

    //Initialiistion

    /// <summary>
    /// Initializes the viewport grid view's components.
    /// </summary>
    private void Initialise()
    {
        Hexpand = true;
        Vexpand = true;
        Halign = Align.Fill;
        Valign = Align.Fill;
        _viewportLayout = new(null, null) { Vexpand = true, Hexpand = true, };
        // NoShowAll keeps the later ShowAll calls from revealing the splitter overlay; its
        // visibility is only toggled by splitter selection.
        _splitterLayout = new(null, null) { Vexpand = true, Hexpand = true, Visible = false, NoShowAll = true };
        // Both layouts occupy the same cell; the overlay is attached first and the viewport layout
        // second.
        Attach(_splitterLayout, 0, 0, 1, 1);
        Attach(_viewportLayout, 0, 0, 1, 1);

        _preResizeViewportSplitter = new ViewportSplitter
        {
            Fill = ThemeArgs.Border,
        };

        _postResizeViewportSplitter = new ViewportSplitter
        {
            Fill = ThemeArgs.BorderInactive,
            Opacity = 0.5,
        };
        _splitterLayout.Add(_preResizeViewportSplitter);
        _splitterLayout.Add(_postResizeViewportSplitter);

        //Add all disposables to the _disposables CompositeDisposable.
        _disposables.Add(_splitterLayout);
        _disposables.Add(_viewportLayout);
        _disposables.Add(_preResizeViewportSplitter);
        _disposables.Add(_postResizeViewportSplitter);

        InitialiseSplitters();
        OnViewportsUpdate(null,
            new NotifyCollectionChangedEventArgs
            (NotifyCollectionChangedAction.Add,
                _viewportGridViewModel.Viewports.ToList(), 0));

        // At construction AllocatedWidth and AllocatedHeight are normally still zero, in which
        // case OnSizeChange returns without sizing; real sizing happens on the first allocation.
        OnSizeChange(AllocatedWidth, AllocatedHeight);
    }

    /// <summary>
    /// Initialises the horizontal and vertical splitters
    /// </summary>
    private void InitialiseSplitters()
    {
        OnPopulateSplitters(_viewportGridViewModel.HorizontalSplitters.ToArray());
        OnPopulateSplitters(_viewportGridViewModel.VerticalSplitters.ToArray());
    }

    private ViewportGridSplitterView[] GetSplitters()
    {
        return _viewportLayout.Children.OfType<ViewportGridSplitterView>().ToArray();
    }

    //Collection event listeners

    /// <summary>
    /// Changes layout when grid splitters are added or removed.
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Event data.</param>
    private void OnSplittersChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    OnPopulateSplitters(e.NewItems.OfType<ViewportGridSplitterViewModel>().ToArray());
                    break;
                }

            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Reset:
                {
                    // Reset is routed here with OldItems; when a Reset carries no old items,
                    // OfType on null throws, so Reset events must supply them.
                    OnRemoveSplitters(e.OldItems.OfType<ViewportGridSplitterViewModel>().ToArray());
                    break;
                }

            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            default:
                break;
        }
    }

    /// <summary>
    /// Adds the grids splitters to the view when they are added to the collection.
    /// </summary>
    /// <param name="gridSplitterViewModels">Collection of grid splitter view models.</param>
    private void OnPopulateSplitters(ViewportGridSplitterViewModel[] gridSplitterViewModels)
    {
        if (gridSplitterViewModels.Length < 1)
        {
            return;
        }

        foreach (ViewportGridSplitterViewModel viewModel in gridSplitterViewModels)
        {
            if (_viewLocator
                    .CreateView(viewModel.GetType(), viewModel)
                is not ViewportGridSplitterView gridSplitterView)
            {
                // Returns instead of continuing, so any splitters after one that fails to produce
                // a ViewportGridSplitterView are not added either.
                return;
            }

            _viewportLayout.Add(gridSplitterView);
            gridSplitterView.SetResolution(AllocatedWidth, AllocatedHeight);
            Point position = GetSplitterPosition(gridSplitterView, AllocatedWidth, AllocatedHeight);
            _viewportLayout.Move(gridSplitterView, position.X, position.Y);
            gridSplitterView.SplitterChanged += ViewportGridSplitterViewOnSelectionChanged;
            // Add throws on a duplicate view model, so each splitter view model may only be
            // populated once.
            _splitterViewModelToViewDictionary.Add(viewModel, gridSplitterView);
        }
    }

    /// <summary>
    /// Called when the selection state of a splitter view changes
    /// </summary>
    private void ViewportGridSplitterViewOnSelectionChanged(object? splitterObj, ViewportSplitterChangedEventArgs splitterState)
    {
        if (splitterObj is not ViewportGridSplitterView splitter)
        {
            return;
        }

        switch (splitterState.State)
        {
            case Velbebex.Common.Types.Views.SplitterHandleState.Start:
                // Setting _isResizing before showing the overlay stops OnSizeAllocated from
                // repositioning items while the splitter is held.
                _isResizing = true;
                UpdatePrePostSplitters(splitter);
                // The overlay layout shows the splitter's original position (pre) and the moving
                // preview (post) during the drag.
                _splitterLayout.Visible = true;
                break;

            case Velbebex.Common.Types.Views.SplitterHandleState.Stop:
                _isResizing = false;
                OnSizeChange(AllocatedWidth, AllocatedHeight);
                var position = GetSplitterPosition(splitter, AllocatedWidth, AllocatedHeight);
                _viewportLayout.Move(splitter, position.X, position.Y);
                _splitterLayout.Visible = false;
                break;

            case Velbebex.Common.Types.Views.SplitterHandleState.Changed:
                var moveHere = GetSplitterPosition(splitter, AllocatedWidth, AllocatedHeight);
                _viewportLayout.Move(splitter, moveHere.X, moveHere.Y);
                break;

            // Any other state moves only the semi-transparent preview splitter, leaving the real
            // splitter and viewports in place until release.
            default:
                var newPosition = GetSplitterPosition(splitter, AllocatedWidth, AllocatedHeight);
                _splitterLayout.Move(_postResizeViewportSplitter, newPosition.X, newPosition.Y);
                break;
        }
    }

    /// <summary>
    /// Updates the pre and post resizing viewport splitter views. The splitter view provided as a parameter
    /// is used to set the splitter post resize viewport splitter initially merges with.
    /// </summary>
    /// <param name="splitterView"></param>
    private void UpdatePrePostSplitters(ViewportGridSplitterView splitterView)
    {
        _preResizeViewportSplitter.IsHorizontal = splitterView.IsHorizontal;
        _postResizeViewportSplitter.IsHorizontal = splitterView.IsHorizontal;
        _preResizeViewportSplitter.Length = splitterView.Length;
        _postResizeViewportSplitter.Length = splitterView.Length;
        var position = GetSplitterPosition(splitterView, AllocatedWidth, AllocatedHeight);
        _splitterLayout.Move(_preResizeViewportSplitter, position.X, position.Y);
        _splitterLayout.Move(_postResizeViewportSplitter, position.X, position.Y);
    }

    /// <summary>
    /// Removes the grids splitters from the view when they are removed from the collection
    /// </summary>
    /// <param name="gridSplitterViewModels">Collection of grid splitter view models.</param>
    private void OnRemoveSplitters(ViewportGridSplitterViewModel[] gridSplitterViewModels)
    {
        for (int i = 0; i < gridSplitterViewModels.Length; i++)
        {
            var temp = gridSplitterViewModels[i];

            if (_splitterViewModelToViewDictionary.TryGetValue(temp, out var splitterView))
            {
                _splitterViewModelToViewDictionary.Remove(temp);
                _viewportLayout.Remove(splitterView);
                splitterView.SplitterChanged -= ViewportGridSplitterViewOnSelectionChanged;
                splitterView.Dispose();
            }
        }
    }

    /// <summary>
    /// Gets the adjusted 'point' on the grid for the splitter resizing.
    /// </summary>
    /// <param name="splitter">The splitter view.</param>
    /// <param name="width">The grid's width.</param>
    /// <param name="height">The grid's height.</param>
    /// <returns></returns>
    private Point GetSplitterPosition(ViewportGridSplitterView splitter, int width, int height)
    {
        bool isHorizontal = splitter.IsHorizontal;
        int axis = isHorizontal ? width : height;
        double axisValue = ViewportSizeConverter.Map(1, axis, splitter.AxisRatioValue);
        double x = isHorizontal ? axisValue : 0;
        double y = isHorizontal ? 0 : axisValue;

        if (isHorizontal)
        {
            //Shifting the horizontal splitter to the left by 3 pixels.
            x -= 3;
        }
        else
        {
            //Shifting the vertical splitter upwards by 3 pixels.
            y -= 3;
        }
        
        return new Point(x: (int)x, y: (int)y);
    }

    /// <summary>
    /// Sets up the event handlers for listening to changes in the viewports and the splitters.
    /// </summary>
    private void ListenForViewportsChanges()
    {
        //Viewports
        _viewportGridViewModel.Viewports.CollectionChanged += OnViewportsUpdate;

        //Splitters
        _viewportGridViewModel.HorizontalSplitters.CollectionChanged += OnSplittersChanged;
        _disposables.Add(Disposable.Create(() => _viewportGridViewModel.HorizontalSplitters.CollectionChanged -= OnSplittersChanged));

        _viewportGridViewModel.VerticalSplitters.CollectionChanged += OnSplittersChanged;
        _disposables.Add(Disposable.Create(() => _viewportGridViewModel.VerticalSplitters.CollectionChanged -= OnSplittersChanged));

        //Bring ViewportGridViewModel instance to top.
        _disposables.Add(_eventPublisher.GetEvent<MakeViewTopmostEvent>().Subscribe(OnBringToTop));
    }

    //Event handling

    /// <summary>
    /// Adds the viewport's view to the viewport layout.
    /// </summary>
    /// <param name="widget">The new viewport view.</param>
    private void AddViewportToLayout(Widget widget)
    {
        _viewportLayout.Add(widget);
    }

    /// <summary>
    /// Called when the viewports collection changes.
    /// Adds or removes the viewport's view from the viewport layout.
    /// </summary>
    /// <param name="sender">The sender object.</param>
    /// <param name="e">Event args for when the viewport collection has updated.</param>
    private void OnViewportsUpdate(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    foreach (object obj in e.NewItems)
                    {
                        if (obj is not ViewportViewModel vm)
                        {
                            continue;
                        }

                        //Create and add new view.
                        if (_viewLocator.CreateView(viewModelType: vm.GetType(), viewModel: vm) is Widget viewportView)
                        {
                            AddViewportToLayout(viewportView);
                            _viewModelToViewDictionary.Add(vm, viewportView);
                        }
                    }

                    // Add and Remove both fall through to the Replace branch, so every collection
                    // change ends with a resize and ShowAll.
                    goto case NotifyCollectionChangedAction.Replace;
                }

            case NotifyCollectionChangedAction.Remove:
                {
                    foreach (object obj in e.OldItems)
                    {
                        if (obj is not ViewportViewModel vm ||
                            !_viewModelToViewDictionary.TryGetValue(vm, out Widget? viewportView))
                            continue;

                        //Remove and dispose of the view.
                        _viewportLayout.Remove(viewportView);
                        _viewModelToViewDictionary.Remove(vm);
                        viewportView.Dispose();
                    }

                    goto case NotifyCollectionChangedAction.Replace;
                }

            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Reset:
                OnSizeChange(AllocatedWidth, AllocatedHeight);
                ShowAll();
                break;

            default:
                // Any action not listed throws, so new NotifyCollectionChangedAction values must
                // be handled here.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Adjust the viewport(s) size's based on the resized grid view.
    /// </summary>
    /// <param name="width">The width of the grid view.</param>
    /// <param name="height">The height of the grid view.</param>
    private void OnSizeChange(int width, int height)
    {
        if (width == 0 || height == 0)
            return;

        var viewports = _viewportLayout.Children.OfType<ViewportView>().ToArray();

        if (!viewports.Any())
        {
            return;
        }
        
        foreach (ViewportView viewport in viewports)
            SetViewportSize(viewport, width, height);
    }

    /// <summary>
    /// Adjust the viewport size's based on the resized grid view.  
    /// </summary>
    /// <param name="viewport">The viewport to resize.</param>
    /// <param name="width">The width of the grid view widget.</param>
    /// <param name="height">The height of the grid view widget.</param>
    private void SetViewportSize(ViewportView viewport, int width, int height)
    {
        Point topLeft = viewport.ViewportLocation;
        Size size = viewport.ViewportSize;

        List<ViewportGridSplitterView> splitters = _viewportLayout.Children
            .OfType<ViewportGridSplitterView>()
            .ToList();

        double[] horizontal = splitters
            .Where(x => x.IsHorizontal)
            .Select(x => x.AxisRatioValue)
            .ToArray();

        double[] vertical = splitters
            .Where(x => !x.IsHorizontal)
            .Select(x => x.AxisRatioValue)
            .ToArray();

        // Start ratios are clamped to at least 0 and end ratios to at most 1, so a viewport never
        // extends outside the grid even if a splitter ratio is out of range.
        double viewportAxisRatioX = Math.Max(GetStartRatio(topLeft.X, horizontal), 0);
        double viewportAxisRatioY = Math.Max(GetStartRatio(topLeft.Y, vertical), 0);
        double splitterAxisRatio1X = Math.Min(GetEndRatio(topLeft.X, size.Width, horizontal), 1);
        double splitterAxisRatio1Y = Math.Min(GetEndRatio(topLeft.Y, size.Height, vertical), 1);
        double remappedViewportX = ViewportSizeConverter.Map(1, width, viewportAxisRatioX);
        double remappedViewportY = ViewportSizeConverter.Map(1, height, viewportAxisRatioY);
        // Size is the span between the two ratios mapped onto the grid axis; for example ratios
        // 0.25 and 0.75 on a 800 pixel wide grid give a width of about 400, assuming Map scales a
        // 0..1 ratio onto 1..width.
        double sizeWidth = ViewportSizeConverter.Map(1, width, splitterAxisRatio1X - viewportAxisRatioX);
        double sizeHeight = ViewportSizeConverter.Map(1, height, splitterAxisRatio1Y - viewportAxisRatioY);

        int[] viewportColumnIndexes = _viewportLayout.Children.OfType<ViewportView>().Select(x => x.ViewportLocation.X).ToArray();
        int[] viewportRowIndexes = _viewportLayout.Children.OfType<ViewportView>().Select(x => x.ViewportLocation.Y).ToArray();

        int[] verticalSplitters = _viewportGridViewModel.VerticalSplitters.Where(x => x.CanDrag).Select(x => x.Index).ToArray();
        int[] horizontalSplitters = _viewportGridViewModel.HorizontalSplitters.Where(x => x.CanDrag).Select(x => x.Index).ToArray();

        //Does the viewport have a splitter touching its edges?
        bool isSplitterAbove = ViewportSplitterHelper.IsSplitterAbove(viewport.ViewportLocation.Y, viewportRowIndexes, verticalSplitters);
        bool isSplitterBelow = ViewportSplitterHelper.IsSplitterBelow(viewport.ViewportLocation.Y, viewportRowIndexes, verticalSplitters);
        bool isSplitterToLeft = ViewportSplitterHelper.IsSplitterToLeft(viewport.ViewportLocation.X, viewportColumnIndexes, horizontalSplitters);
        bool isSplitterToRight = ViewportSplitterHelper.IsSplitterToRight(viewport.ViewportLocation.X, viewportColumnIndexes, horizontalSplitters);

        // Viewports that have a splitter on their top or left edge are pushed 3 pixels inward,
        // matching the 3 pixel offset applied to splitter positions in GetSplitterPosition.
        int shiftX = isSplitterToLeft ? 3 : 0;
        int shiftY = isSplitterAbove ? 3 : 0;

        _viewportLayout.Move(viewport, (int)remappedViewportX + shiftX, (int)remappedViewportY + shiftY);

        double widthShift = 0.0;
        double heightShift = 0.0;

        //Shift to to the top of viewport to accommodate splitters above.
        if (isSplitterAbove)
        {
            // Despite the names, widthShift reduces the height and heightShift reduces the width:
            // each adjacent splitter takes 3 pixels off that dimension.
            widthShift -= 3;
        }

        //Shift to the bottom of viewport to accommodate splitters below.
        if (isSplitterBelow)
        {
            widthShift -= 3;
        }

        //Shift to the left of the viewport to accommodate splitters to the left.
        if (isSplitterToLeft)
        {
            heightShift -= 3;
        }

        //Shift to the right of the viewport to accommodate splitters to the right.
        if (isSplitterToRight)
        {
            heightShift -= 3;
        }

        // Math.Abs keeps the size request non-negative when a very small span minus the splitter
        // shifts would go below zero.
        viewport.WidthRequest = Math.Abs((int)(sizeWidth + heightShift));
        viewport.HeightRequest = Math.Abs((int)(sizeHeight + widthShift));
    }

    /// <summary>
    /// Provides the min size values of the viewports based on the orientation of the splitters.
    /// </summary>
    /// <param name="splitterView">The splitter view.</param>
    /// <param name="index">The viewport index.</param>
    /// <returns></returns>
    private double GetViewportMinSize(ViewportGridSplitterView splitterView, int index)
    {
        int lastIndex = splitterView.Index;

        //Other splitters require a minimum height of the viewport height + name height + (padding * 2)
        int verticalLength = MinViewportSize.Height + (6);

        //Horizontal splitters only require a minimum width of the viewport width
        int horizontalLength = MinViewportSize.Width;

        int viewportNameHeightAndPadding = 10;

        if (_viewportGridViewModel.IsUtilityViewportGrid)
        {
            // In a utility grid the side whose index matches the splitter's own index must keep
            // room for a full utility viewport, MinimumViewportHeightRatio times the base height;
            // for example with 4 the minimum is four times (height + 6). The other side only needs
            // room for the name and padding.
            if (lastIndex == index)
            {
                //Utility viewport grid requires a minimum height of the utility viewport.
                verticalLength *= MinimumViewportHeightRatio;
            }
            else
            {
                //Utility viewport is just needs the viewport name and padding
                verticalLength += viewportNameHeightAndPadding;
            }
        }
        
        return splitterView.IsHorizontal
            ? horizontalLength
            : verticalLength;
    }

    /// <summary>
    /// Gets the viewport ratio along a horizontal or vertical axis
    /// </summary>
    /// <param name="previousIndex">The previous ratio index</param>
    /// <param name="ratios">The array of ratio locations for viewports.</param>
    /// <returns>Mapped value of the index's ratio.</returns>
    public static double GetStartRatio(int previousIndex, double[] ratios)
    {
        // Column or row 0 always starts at the grid edge; otherwise the start is the splitter at
        // index-1, or 1.0 when there is no such splitter.
        if (previousIndex == 0)
            return 0.0;

        int tempIndex = previousIndex - 1;

        if (tempIndex <= ratios.Length - 1)
            return ratios.ElementAt(tempIndex);

        return 1.0;
    }

    private static double GetEndRatio(int index, int span, double[] ratios)
    {
        // A span below 1 is treated as reaching the far edge.
        if (span < 1)
            return 1.0;

        // The end is the splitter after the last cell covered: a viewport at index 1 spanning 2
        // cells ends at ratios[2], or 1.0 when the array is shorter.
        int endingIndex = index + (span - 1);

        if (endingIndex <= ratios.Length - 1)
            return ratios.ElementAt(endingIndex);

        return 1.0;
    }

    /// <summary>
    /// Handles size allocate events and sets viewport view sizes.
    /// </summary>
    /// <param name="allocation">Allocation event data.</param>
    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
        // While a splitter is being dragged, viewport and splitter geometry is frozen; only the
        // base allocation runs. The real recalculation happens when the splitter is released and
        // the Unselected state calls OnSizeChange.
        if (_isResizing)
        {
            base.OnSizeAllocated(allocation);
            return;
        }

        // Viewports are sized before splitters are moved, and both use the incoming allocation
        // rather than AllocatedWidth/AllocatedHeight, which still hold the previous size at this
        // point.
        OnSizeChange(allocation.Width, allocation.Height);
        SetSplittersSize(allocation.Width, allocation.Height);
        base.OnSizeAllocated(allocation);
    }

    /// <summary>
    /// Brings the associated viewport grid to top.
    /// </summary>
    /// <param name="msg">The event message.</param>
    private void OnBringToTop(MakeViewTopmostEvent msg)
    {
        // Reference equality is used so that only the grid bound to this exact view model instance
        // brings its window forward.
        if (ReferenceEquals(_viewportGridViewModel, msg.ViewToBeMadeTopmost))
        {
            //Bring the window to the front.
            this.GetGtkWindow()?.Present();
        }
    }

    /// <summary>
    /// Sets the size allocations for the grid splitter(s).
    /// </summary>
    /// <param name="width">The grid's width.</param>
    /// <param name="height">The grid's height.</param>
    private void SetSplittersSize(int width, int height)
    {
        // Index 1 is used for the side before the splitter and 2 for the side after, compared
        // against the splitter's Index in GetViewportMinSize.
        int startLengthIndex = 1;
        int endLengthIndex = 2;

        foreach (var item in GetSplitters())
        {
            item.MinStartLength = GetViewportMinSize(item, startLengthIndex);
            item.MinEndLength = GetViewportMinSize(item, endLengthIndex);

            // The resolution is set before the position is calculated so that the splitter's
            // length and ratio mapping use the new grid size.
            item.SetResolution(width, height);
            Point position = GetSplitterPosition(item, width, height);
            _viewportLayout.Move(item, position.X, position.Y);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _viewportGridViewModel.Viewports.CollectionChanged -= OnViewportsUpdate;
            // Runs before the layouts in _disposables are destroyed, so the remaining viewport views
            // are removed from a live layout; the Remove case then falls through to a resize, which
            // returns early when nothing is allocated or no viewports remain.
            this.OnViewportsUpdate(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, _viewModelToViewDictionary.Keys.ToList(), 0));
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }
}
