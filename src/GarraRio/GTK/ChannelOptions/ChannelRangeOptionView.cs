/*
 * An EventBox that shows one ChannelRangeView for each entry in the view model's RangeList, placed
 * in a three-column grid. The whole grid is rebuilt each time RangeList changes. The range views
 * are created through the view locator and stay in the disposables until the next rebuild removes
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Helpers.Extensions;

namespace GarraRio.GTK.ChannelOptions
{
  public class ChannelRangeOptionView : EventBox
  {
    private readonly ChannelRangeOptionViewModel _viewModel;
    private Grid _mainGrid;

    private readonly CompositeDisposable _disposables = new ();
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    public ChannelRangeOptionView(ChannelRangeOptionViewModel vm)
    {
      _viewModel = vm;

      SetupViewComponent();
      SetupBindings();

      _viewModel.Invalidate();
    }
    private void SetupViewComponent()
    {
      Hexpand = true;
      Halign = Align.Fill;
    }

    private void SetupBindings()
    {
      // oneway
      _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.RangeList, OnRangeListChanged));
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
       _disposables.Dispose();
      }

      base.Dispose(disposing);
    }
    /// <summary>
    /// Reads the list through _viewModel.RangeList and replaces any earlier grid completely.
    /// </summary>
    private void OnRangeListChanged(ObservableCollection<ChannelRangeViewModel> value)
    {
      // Clear out existing channel button view models before we replace them
      if (_mainGrid != null)
      {
        // CompositeDisposable.Remove also disposes each item it finds, so the old range views are
        // released here; the placeholder Box was never added, so removing it does nothing.
        foreach (var widget in _mainGrid.Children)
        {
          _disposables.Remove(widget);
        }

        // An EventBox holds only one child, so the old grid must be removed before the new one is
        // added.
        _mainGrid.SafeRemove();
      }

      _mainGrid = new Grid
      {
        ColumnHomogeneous = true,
        RowHomogeneous = true,
        Halign = Align.Start,
        Hexpand = false,
        Margin = 0, // GTK 3 refuses negative margins (-2 gave a critical at every range list)
        WidthRequest = 190,
      };

      // move button group
      _mainGrid.Attach(new Box(Orientation.Horizontal, 0), 1, 0, 2, 1);

      // A negative Index is treated as 0; the value shifts the first range button that many cells
      // forward.
      var offset = _viewModel.Index < 0 ? 0 : _viewModel.Index;

      // Add buttons from the range list.
      for (int i = 0; i < _viewModel.RangeList.Count; i++)
      {
        var rangeVm = _viewModel.RangeList[i];

        if (_viewLocator.CreateView(rangeVm.GetType(), new object[] { rangeVm }) is ChannelRangeView rangeView)
        {
          _disposables.Add(rangeView);

          rangeView.HeightRequest = 30;

          // Cell index i + offset is split into a column and a row: with offset 1, i = 0 goes to
          // column 1, row 0, and i = 2 goes to column 0, row 1.
          _mainGrid.Attach(rangeView, (i + offset) % 3, (int)Math.Floor((i + offset) / 3d), 1, 1);
        }
      }

      // The row count times 30 pixels; for example, 4 ranges with offset 1 give ceil(5 / 3) = 2
      // rows, so the height is 60.
      _mainGrid.HeightRequest = (int)Math.Ceiling((_viewModel.RangeList.Count + offset) / 3d) * 30;

      _mainGrid.ShowAll();
      Add(_mainGrid);
    }
  }
}
