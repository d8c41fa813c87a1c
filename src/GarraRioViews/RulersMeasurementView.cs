/*
 * Shows a floating, always-on-top panel of ruler measurements. It has a header grid with the
 * columns "1", "2" and "Δ", a stack of per-ruler rows ordered by channel index, crossing points
 * and a frequency ruler view. The constructor builds the widgets, subscribes to the view model's
 * ruler list and activity flag, and then adds rows for rulers already in the list. Ruler list
 * changes are sent to the main thread as row additions, removals or a full reset. The panel is
 * visible only while some ruler is active, and after being shown it centers itself once in its
 * parent layout. Closing the panel executes the view model's ResetRulers command.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.Common.Helpers;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Graph;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Graph;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRioViews;

internal sealed class RulersMeasurementView : FloatingPanel
{
    /// <summary>
    /// Resolved once for the type and shared by every instance; used to move widget work onto the
    /// main thread.
    /// </summary>
    private static readonly ISynchronizer Sync = VelbebexIoC.Default.Resolve<ISynchronizer>();
    /// <summary>
    /// Collects subscriptions, the theme provider and created child views so that Dispose releases
    /// them together.
    /// </summary>
    private readonly CompositeDisposable _disposable = new();
    private readonly RulersMeasurementViewModel _measurementViewModel;
    /// <summary>
    /// Kept sorted by ascending ChannelIndex, and rebuilt into box in this same order on every
    /// addition.
    /// </summary>
    private readonly List<SingleRulerMeasurementView> _rulerViews = new();
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
    /// <summary>
    /// One-shot size subscription used to center the panel after it is shown.
    /// </summary>
    private IDisposable _sizeAllocatedDisposable;
    private VBox box;

    public RulersMeasurementView(RulersMeasurementViewModel vm, ZOrderControlManager manager) : base(manager, ZOrder.AlwaysOnTop)
    {
        _measurementViewModel = vm;

        // Must run first, because AddView packs rows into the box created here.
        InitializeView();
        BindViewModel();
        // Rulers already in the list raised no change event, so their rows are added explicitly.
        RecalculateRulerPositions();

        _disposable.Add(Observable.FromEvent(a => Closed += a, a => Closed -= a)
                                  .Subscribe(_ => _measurementViewModel?.ResetRulers.Execute(null)));
    }

    private void RecalculateRulerPositions()
    {
        Sync.InvokeOnMainThread(() =>
        {
            foreach (var x in _measurementViewModel.RulerList) AddView(x);
        });
    }

    private void InitializeView()
    {
        _disposable.Add(this.Localize(() => Title, "Rulers.Title"));
        // Eleven header columns: columns 0 and 10 are one-wide spacers, and the labels span
        // columns 1–3, 4–6 and 7–9.
        var grid = new Grid
        {
            ColumnHomogeneous = true
        };

        grid.Attach(new Label(string.Empty)
        {
            Expand = true,
            WidthRequest = 20,
            HeightRequest = 20
        }, 0, 0, 1, 1);
        grid.Attach(new Label("1")
        {
            Expand = true
        }, 1, 0, 3, 1);
        grid.Attach(new Label("2")
        {
            Expand = true
        }, 4, 0, 3, 1);
        grid.Attach(new Label('Δ'.ToString())
        {
            Expand = true
        }, 7, 0, 3, 1);
        grid.Attach(new Label(string.Empty)
        {
            Expand = true
        }, 10, 0, 1, 1);

        // line0 and line1 overlay all of row 0 at its top and bottom, giving one-pixel horizontal
        // rules around the header.
        var line0 = new EventBox
        {
            HeightRequest = 1,
            Valign = Align.Start
        };
        grid.Attach(line0, 0, 0, 11, 1);

        var line1 = new EventBox
        {
            HeightRequest = 1,
            Valign = Align.End
        };
        grid.Attach(line1, 0, 0, 11, 1);

        // Lines sit at the right edge of columns 0, 3, 6 and 9 and span rows 0–2, so they separate
        // the three labeled blocks; ToArray forces the lazy Select so the attachments happen now
        // and the lines can be themed below.
        var verticalLines = new[]
                            {
                                0,
                                3,
                                6,
                                9
                            }.Select(a =>
                                     {
                                         var v = GetVerticalLine();
                                         grid.Attach(v, a, 0, 1, 3);
                                         return v;
                                     })
                             .ToArray();

        box = new VBox();
        grid.Attach(box, 0, 1, 11, 1);

        // Crossing points are shown in row 2, below the ruler rows in row 1.
        var pointsControl = new ItemsControl<RulerCrossingPointsViewModel, RulerCrossingPointsView>(_measurementViewModel.CrossingPoints);
        _disposable.Add(pointsControl);
        grid.Attach(pointsControl, 0, 2, 11, 1);

        var frequencyControl = _viewLocator.CreateView(_measurementViewModel.FrequencyRulerViewModel.GetType(), _measurementViewModel.FrequencyRulerViewModel) as Widget;
        _disposable.Add(frequencyControl);
        grid.Attach(frequencyControl, 0, 3, 11, 1);

        ContentBox.Child = grid;

        // The color placeholders inside the braces are filled from theme values by the provider.
        var disp = new ThemeCssProvider(
                                         """

                                         .rmv_grid_line {
                                           background-color: {{RulersGridColor}};
                                         }

                                         .rmv_grid {
                                           background-color: {{DialogBackgroundColor}};
                                         }

                                         """, null);

        disp.ThemeWidget(line0, "rmv_grid_line");
        disp.ThemeWidget(line1, "rmv_grid_line");
        foreach (var eventBox in verticalLines) disp.ThemeWidget(eventBox, "rmv_grid_line");

        _disposable.Add(disp);
    }

    private void BindViewModel()
    {
        _disposable.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                                                                                                           a => _measurementViewModel.RulerList.CollectionChanged += a,
                                                                                                                           a => _measurementViewModel.RulerList.CollectionChanged -= a)
                                  .Subscribe(a => OnRulerViewCollectionChanged(a.Sender, a.EventArgs)));

        // Visibility follows IsAnyActive; the direct call below applies the current value at
        // construction.
        _disposable.Add(_measurementViewModel.AttachMethodUp(() => _measurementViewModel.IsAnyActive, OnVisibilityChanged));

        OnVisibilityChanged(_measurementViewModel.IsAnyActive);
    }

    private void OnVisibilityChanged(bool isanyactive)
    {
        // Nothing to do when the requested state already matches, which also avoids subscribing
        // again while visible.
        if (isanyactive == Visible) return;

        if (isanyactive)
        {
            Visible = true;
            ShowAll();

            // Any earlier centering subscription is dropped first, so only one listener exists at
            // a time.
            _sizeAllocatedDisposable?.Dispose();
            _sizeAllocatedDisposable = Observable.FromEventPattern<SizeAllocatedHandler, SizeAllocatedArgs>(a => SizeAllocated += a, a => SizeAllocated -= a)
                                                 .Subscribe(a => ParentSizeAllocated(a.Sender, a.EventArgs));
            // Window is null while unrealized, so the cursor is set only when one exists.
            if (Window != null) Window.Cursor = CursorFactory.Converter(Window.Display, Cursors.Arrow);
        }
        else
        {
            Visible = false;
        }
    }

    private void ParentSizeAllocated(object sender, SizeAllocatedArgs args)
    {
        // Unsubscribes on its first call, so centering happens once per show; for example, a
        // parent 800 wide and a panel 301 wide gives xpos (800 - 301) / 2 = 249 with integer
        // division.
        _sizeAllocatedDisposable?.Dispose();

        var xpos = (parentLayout.AllocatedWidth - AllocatedWidth) / 2;
        parentLayout.Move(this, xpos, 0);
    }

    private void OnRulerViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Each branch defers its widget work to the main thread, since the event may be raised
        // elsewhere.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                Sync.InvokeOnMainThread(() =>
                {
                    foreach (var item in e.NewItems)
                        if (item is SingleRulerMeasurementViewModel i)
                            AddView(i);
                });
                break;
            case NotifyCollectionChangedAction.Remove:
                Sync.InvokeOnMainThread(() =>
                {
                    foreach (var item in e.OldItems)
                        if (item is SingleRulerMeasurementViewModel i)
                            RemoveView(i);
                });
                break;
            case NotifyCollectionChangedAction.Reset:
                Sync.InvokeOnMainThread(Reset);
                break;
            // Replace and Move leave the rows as they are; any other unlisted action throws.
            default:
                throw new ArgumentOutOfRangeException();
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                break;
        }
    }

    private void AddView(SingleRulerMeasurementViewModel viewModel)
    {
        if (_viewLocator.CreateView(viewModel.GetType(), viewModel) is not SingleRulerMeasurementView view) return;

        _disposable.Add(view);
        // The insert position is the count of views on a lower channel, so equal channels go after
        // existing ones: with channels [0, 2, 2], channel 1 goes to index 1 and channel 2 to index
        // 3.
        var index = _rulerViews.Count(a => a.ChannelIndex < viewModel.ChannelIndex);
        _rulerViews.Insert(index, view);

        // All children are removed and repacked in list order, with child notifications frozen so
        // the rebuild is announced once.
        box.FreezeChildNotify();
        if (box.Children.Length != 0)
        {
            foreach (var v in box.Children) box.Remove(v);
        }

        foreach (var v in _rulerViews) box.PackStart(v, false, false, 0);
        box.ThawChildNotify();
    }

    private void RemoveView(SingleRulerMeasurementViewModel viewModel)
    {
        // Views are matched by their view model, so rulers that share a channel keep their own rows.
        var item = _rulerViews.FirstOrDefault(a => a.ViewModel == viewModel);
        // A view model with no matching row is ignored.
        if (item == null) return;
        _rulerViews.Remove(item);

        // Calls the overload taking the view, which detaches and disposes the widget.
        RemoveView(item);
    }

    private void Reset()
    {
        // Each row widget is detached and disposed before the list is emptied.
        foreach (var v in _rulerViews) RemoveView(v);
        _rulerViews.Clear();
    }

    private void RemoveView(SingleRulerMeasurementView view)
    {
        // Detached from its container before disposal.
        view.SafeRemove();
        view.Dispose();
    }

    private static EventBox GetVerticalLine()
    {
        return new EventBox
        {
            WidthRequest = 1,
            Halign = Align.End
        };
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _measurementViewModel.RulerList.CollectionChanged -= OnRulerViewCollectionChanged;
            _disposable.Dispose();
            _sizeAllocatedDisposable?.Dispose();
        }

        base.Dispose(disposing);
    }
}
