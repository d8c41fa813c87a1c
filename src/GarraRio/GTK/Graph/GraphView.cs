/*
 * Hosts a graph drawing surface and overlays floating widgets on it: a click-info panel, a
 * rulers/measurement view, a zoom overview and one view per text annotation. Each overlay is
 * placed on the GraphSurface and registered with a shared ZOrderControlManager, and the manager's
 * Reordered event raises their GDK windows in order. View-model property bindings drive the
 * click-info text, its visibility and position, and the mouse cursor. Collection-change events add
 * and remove annotation views. Size allocation clamps to a minimum size and pulls visible floating
 * panels back inside a narrowed width. Everything subscribed or created goes into two
 * CompositeDisposables that are released in Dispose.
 */
using GarraRio.GTK.Controls;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Graph;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Annotations;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRio.GTK.Graph
{
  public class GraphView: Gtk.Box
  {
    #region Instance variable declarations

    private readonly Velbebex.ViewModels.Graph.GraphViewModel viewModel;
    /// <summary>
    /// Owns the surface, theme providers, fixed overlays and every event unsubscription, so
    /// disposing it detaches all handlers at once.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    /// <summary>
    /// Kept apart from disposables so a single annotation view can be removed and released without
    /// touching the fixed overlays.
    /// </summary>
    private readonly CompositeDisposable annotationDisposables = new CompositeDisposable();
    /// <summary>
    /// Maps each annotation view model to its view, so a repeated add is ignored and a remove can
    /// find the widget to take off the surface.
    /// </summary>
    private readonly Dictionary<ViewModelBase, ZOrderControl> annotationViews = new Dictionary<ViewModelBase, ZOrderControl>();
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private RulersMeasurementView rulersMeasurementView;
    private FloatingPanel clickInfo;
    private ZoomOverviewView zoomOverview;
    private Gtk.Label clickInfoLabel;
    /// <summary>
    /// Holds the last unclamped allocation, while lastWidth and lastHeight hold the clamped size.
    /// </summary>
    private Gdk.Rectangle lastAllocation;
    private GraphSurface graphSurface;
    private ZOrderControlManager zOrderManager;
    private int lastWidth;
    private int lastHeight;
    /// <summary>
    /// Starts false, so the first allocation with a changed size raises the overlay windows once;
    /// lastWidth starts at 0, which is below the minimum width, so the very first allocation always
    /// gets that far.
    /// </summary>
    private bool controlsRaised;
    private readonly int minimumWidth = 70;
    private readonly int minimumHeight = 20;
    private string graphCss = @"
@define-color bg_empty {{EmptyGraphBackgroundColor}};

.graph {
  background-color: @bg_empty;
}
";

    #endregion

    public GraphView(GraphViewModel vm) :
      base(Gtk.Orientation.Horizontal, 0)
    {
      viewModel = vm;
      // Widgets must exist before BindViewModel runs, because the bindings use clickInfoLabel and
      // zOrderManager.
      InitializeComponents();
      BindViewModel();
      SetSizeRequest(minimumWidth, minimumHeight);
      viewModel.Invalidate();
    }

    #region Event handlers

    #endregion

    #region Private methods

    private void InitializeComponents()
    {
      Vexpand = true;
      Hexpand = true;

      graphSurface = new GraphSurface(viewModel);
      graphSurface.CursorMoved += OnCursorMoved;
      // Registers the unsubscription so Dispose detaches the handler from the surface before the
      // surface itself is disposed.
      disposables.Add(Disposable.Create(() => UnsubscribeCursorMoved()));
      disposables.Add(graphSurface);
      
      Add(graphSurface);

      var tt = new ThemedCssProvider();
      tt.ThemeWidgetTree(this);
      disposables.Add(tt);

      zOrderManager = new ZOrderControlManager();

      // ClickInfo
      clickInfo = new FloatingPanel(zOrderManager, 2)
      {
        TitleBarVisible = false,
        PinnedLeft = true,
        PinnedTop = true
      };

      clickInfoLabel = new Gtk.Label()
      {
        Margin = 5
      };
      clickInfo.ContentBox.Child = clickInfoLabel;
      graphSurface.Put(clickInfo, 0, 0);
      disposables.Add(clickInfo);

      // Runs before the ruler and zoom views are added, so those views are not forced visible
      // here.
      ShowAll();

      // RulersMeasurementView
      rulersMeasurementView = viewLocator.CreateView(viewModel.RulersMeasurementViewModel.GetType(), viewModel.RulersMeasurementViewModel, zOrderManager) as RulersMeasurementView;
      if (rulersMeasurementView != null)
      {
        rulersMeasurementView.TopLimit = 22;
        disposables.Add(rulersMeasurementView);
        graphSurface.Put(rulersMeasurementView, 0, 0);
      }

      // ZoomOverviewView
      zoomOverview = viewLocator.CreateView(viewModel.ZoomOverviewViewModel.GetType(), viewModel.ZoomOverviewViewModel, zOrderManager) as ZoomOverviewView;
      if (zoomOverview != null)
      {
        zoomOverview.TopLimit = 22;
        disposables.Add(zoomOverview);
        graphSurface.Put(zoomOverview, 0, 0);
      }

      // Creates views for annotations that already exist; later ones arrive through
      // OnTextAnnotationsChanged.
      foreach (var x in viewModel.TextAnnotations)
      {
        AddTextAnnotation(x);
      }

      // Stops a ShowAll on an ancestor from reaching this box, so overlays keep the visibility
      // their own views set.
      NoShowAll = true;
      ApplyGraphTheme();
    }

    private void ApplyGraphTheme()
    {
      var cssProviderContext = new ThemeCssProvider(graphCss, null);
      disposables.Add(cssProviderContext);
      cssProviderContext.ThemeWidget(this, "graph", false);
      cssProviderContext.ThemeWidget(graphSurface, "graph", false);
    }

    private void BindViewModel()
    {
      disposables.Add(Velbebex.MVVM.GTK.GLibLocalizationExtensions.Localize(clickInfoLabel, () => clickInfoLabel.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.TooltipMsg }, FormatTooltip));
      disposables.Add(viewModel.AttachMethodUp(() => viewModel.ClickInfoVisibility, OnClickInfoVisibilityChanged));
      disposables.Add(viewModel.AttachMethodUp(() => viewModel.Cursor, OnCursorChanged));
      viewModel.TextAnnotations.CollectionChanged += OnTextAnnotationsChanged;
      disposables.Add(Disposable.Create(() => UnsubscribeTextAnnotations()));
      zOrderManager.Reordered += RaiseControls;
      disposables.Add(Disposable.Create(() => UnsubscribeReordered()));
    }

    private void RaiseControls(ZOrderControl[] zOrderControls)
    {
      // Goes from last to first, so index 0 is raised last and ends on top of the others. Controls
      // whose GDK window is not yet created are skipped.
      for (var i = zOrderControls.Length - 1; i >= 0; i--)
      {
        zOrderControls[i].Window?.Raise();
      }
    }

    private void KeepPanelsInside(int newWidth)
    {
      var views = graphSurface.Children.OfType<FloatingPanel>().Where(c => c.Visible);

      foreach (var v in views)
      {
        // A negative delta is how far the panel overhangs the new width. For example, a right edge
        // at 500 with a width of 420 gives -80, and the panel moves 80 pixels left at the same Y.
        var delta = newWidth - v.Allocation.Right;

        if (delta < 0)
        {
          int x = v.Allocation.X + delta;
          int y = v.Allocation.Y;
          graphSurface.Move(v, x, y);
        }
      }
    }

    private void OnCursorMoved(Point point)
    {
      // Acts only when the pointer is over the visible click-info panel, and moves the panel away
      // from the pointer.
      if (clickInfo.Allocation.Contains(new Gdk.Point(point.X, point.Y)) && viewModel.ClickInfoVisibility)
      {
        PositionClickInfo((int) point.X, (int) point.Y);
      }
    }

    private static string FormatTooltip(object[] c)
    {
      // The localization callback passes the bound values; exactly one, the tooltip message, is
      // expected here.
      if (c.Length != 1)
      {
        return string.Empty;
      }

      // A null or empty message gives just the literal "{}" prefix; any other value is appended as
      // a string, and a non-string value appends nothing.
      return $"{"{}"}{(c[0] == null || Equals(c[0], string.Empty) ? string.Empty : c[0] as string)}";
    }
    #endregion

    #region Public methods

    protected override void OnSizeAllocated(Gdk.Rectangle allocation)
    {
      var allo = allocation;

      // Clamps to the minimum size. For example, 50×300 becomes 70×300.
      var width = allo.Width = allo.Width > minimumWidth ? allo.Width : minimumWidth;
      var height = allo.Height = allo.Height > minimumHeight ? allo.Height : minimumHeight;

      // An unchanged clamped size skips the panel work, but the base allocation still runs so
      // moved children (a dragged text annotation) get their new place.
      if (width == lastWidth && height == lastHeight)
      {
        base.OnSizeAllocated(allo);
        return;
      }

      lastWidth = width;
      lastHeight = height;

      allo.Width = width;
      allo.Height = height;

      if (allocation != lastAllocation)
      {
        // Compares and stores the unclamped allocation, and uses its width to keep panels inside.
        KeepPanelsInside(allocation.Width);
        lastAllocation = allocation;
      }

      if (!controlsRaised)
      {
        RaiseControls(zOrderManager.Controls);
        controlsRaised = true;
      }

      base.OnSizeAllocated(allo);
    }

    private void PositionClickInfo(int x, int y)
    {
      clickInfoLabel.GetPreferredSize(out var minimumSize, out var naturalSize);

      var overlayHeight = Math.Max(minimumSize.Height, naturalSize.Height);
      var overlayWidth = Math.Max(minimumSize.Width, naturalSize.Width);

      // Centers the panel on X but keeps its right edge 20 pixels inside the view. For x=100, a
      // panel width of 80 and a view width of 600, this gives min(60, 500) = 60.
      var xpos = Math.Min(x - (overlayWidth / 2), AllocatedWidth - overlayWidth - 20);
      var ypos = y - overlayHeight - 20;

      // The panel normally sits 20 pixels above the point. When that would go above the top, for
      // example y=40 with a height of 30 giving -10, it goes 20 pixels below instead (60).
      var spaceAbove = ypos >= 0;

      if (!spaceAbove)
      {
        ypos = y + 20;
      }

      clickInfo.LeftOffset = xpos;
      clickInfo.TopOffset = ypos;
    }

    private void OnTextAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          var add = e.NewItems.OfType<TextAnnotationViewModel>();
          foreach (var x in add)
          {
            AddTextAnnotation(x);
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          var remove = e.OldItems.OfType<TextAnnotationViewModel>();
          foreach (var x in remove)
          {
            RemoveTextAnnotation(x);
          }
          break;
        case NotifyCollectionChangedAction.Reset:
          // Clears the map and disposes the annotation views tracked so far.
          annotationViews.Clear();
          annotationDisposables.Clear();
          break;
      }
    }

    private void AddTextAnnotation(TextAnnotationViewModel vm)
    {
      // Duplicates are ignored, and a located view that is not a ZOrderControl is dropped without
      // being tracked.
      if (annotationViews.ContainsKey(vm)) return;
      var tav = viewLocator.CreateView(vm.GetType(), vm, zOrderManager) as ZOrderControl;
      if (tav == null) return;
      annotationViews.Add(vm, tav);
      graphSurface.Put(tav, 0, 0);

      annotationDisposables.Add(tav);
    }

    private void RemoveTextAnnotation(TextAnnotationViewModel vm)
    {
      if (!annotationViews.TryGetValue(vm, out var cav))
      {
        return;
      }
      
      // Removes the view from the map, the surface and the z-order manager before disposing it, so
      // nothing still refers to a disposed widget.
      annotationViews.Remove(vm);
      graphSurface.Remove(cav);
      zOrderManager.RemoveControl(cav);
      annotationDisposables.Remove(cav);
      cav.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Disposing these also runs the unsubscribe callbacks registered in BindViewModel and
        // InitializeComponents.
        disposables.Dispose();
        annotationDisposables.Dispose();
      }
      
      base.Dispose(disposing);
    }

    #endregion

    #region Private methods

    private void UnsubscribeCursorMoved()
    {
      graphSurface.CursorMoved -= OnCursorMoved;
    }

    private void OnClickInfoVisibilityChanged(bool i)
    {
      if (i)
      {
        // Positions the panel at the tooltip location before it becomes visible, so it does not
        // appear at a stale place.
        PositionClickInfo((int) viewModel.TooltipLocation.X, (int) viewModel.TooltipLocation.Y);
      }

      // Stays hidden when the message is empty, even if visibility is requested.
      clickInfo.Visible = i && !Equals(viewModel.TooltipMsg, string.Empty);
    }

    private void OnCursorChanged(Cursors c)
    {
      // The widget has no GDK window until it is realized, so a cursor change arriving earlier is
      // ignored.
      if (Window == null)
      {
        return;
      }

      Window.Cursor = CursorFactory.CreateCursor(Window.Display, c);
    }

    private void UnsubscribeTextAnnotations()
    {
      viewModel.TextAnnotations.CollectionChanged -= OnTextAnnotationsChanged;
    }

    private void UnsubscribeReordered()
    {
      zOrderManager.Reordered -= RaiseControls;
    }

    #endregion
  }
}
