/*
 * An event box holding a grid of ChoiceItemButton views, one per item of a synchronized
 * collection, wrapped into a fixed number of columns. Any change to the collection discards the
 * grid and its buttons through Reset, and ApplyItemSource then rebuilds all of them; nothing is
 * updated incrementally. _childRowIndex and _childColumnIndex form a shared cursor that
 * SetupSubView advances and Reset sets back to zero.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;
using GarraRioViews;
using System.Collections.Specialized;

namespace GarraRio.GTK.Controls;

public class SynchronizedChoiceWrappingMultiStateControl : EventBox
{
    private int _childRowIndex;
    private int _childColumnIndex;
    private readonly Func<string, string> _getButtonText;
    private readonly int _columnCount;
    private readonly int _columnWidthRequest;
    private readonly int _rowHeightRequest;

    public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ItemsSource
    {
        get => _itemsSource;
        set
        {
            _itemsSource = value;
            // Assigning a collection subscribes to it and builds buttons for its current items.
            _itemsSource.CollectionChanged +=  ItemsSourceCollectionChanged;
            ApplyItemSource();
        }
    }

    private Grid _grid;
    private ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> _itemsSource;
    private CompositeDisposable Disposable = new CompositeDisposable();
    
    public SynchronizedChoiceWrappingMultiStateControl(int columnWidthRequest, int rowHeightRequest, int columnCount, ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> itemsSource)
    {
        _columnWidthRequest = columnWidthRequest;
        _rowHeightRequest = rowHeightRequest;
        
        _columnCount = columnCount;
        
        Init();
        ItemsSource = itemsSource;
    }
    
    public SynchronizedChoiceWrappingMultiStateControl(int columnWidthRequest, int rowHeightRequest, int columnCount, ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> itemsSource, Func<string, string> getButtonText)
        : this(columnWidthRequest, rowHeightRequest, columnCount, itemsSource)
    {
        _getButtonText = getButtonText;
        // The chained constructor already built buttons without the text function, so they are
        // discarded and rebuilt with it.
        Reset();
        ApplyItemSource();
    }

    private void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Reset();
        ApplyItemSource();
    }

    private void ApplyItemSource()
    {
        var itemCount = ItemsSource.Count;
        for (var index = 0; index < itemCount; index++)
        {
            var vm = ItemsSource[index];
            // The four flags test, in order: first column, last column or last item, first row,
            // and no item below. With three columns and seven items, index 4 gives false, false,
            // false and true, because 4 + 3 >= 7.
            var view = new ChoiceItemButton(vm, _columnWidthRequest - 2, _columnCount == 1 || (index +1) % _columnCount == 1, _columnCount == 1 || ((index +1) % _columnCount == 0 || index == itemCount - 1), index < _columnCount, index + _columnCount >= itemCount, _rowHeightRequest - 2, _getButtonText);
            Disposable.Add(view);
            SetupSubView(view);
            view.QueueResize();
        }
        QueueDraw();
        _grid.QueueDraw();
        ShowAll();
    }

    private void SetupSubView(Widget widget)
    {
        _grid.Attach(widget, _childColumnIndex, _childRowIndex, 1, 1);
        if (_childColumnIndex == _columnCount - 1)
        {
            _childRowIndex++;
            _childColumnIndex = 0;
        }
        else
        {
            _childColumnIndex++;
        }
    }

    private void Init()
    {
        Valign = Align.Fill;
        Halign = Align.Fill;
        Vexpand = true;
        Hexpand = true;
        Reset();
    }

    private void Reset()
    {
        if (_grid != null)
        {
            Remove(_grid);
        }

        // Clear disposes every button built for the previous grid.
        Disposable.Clear();
        
        _grid = new Grid()
        {
            Hexpand = true,
            Vexpand = true,
            Valign = Align.Fill,
            Halign = Align.Start,
            ResizeMode = ResizeMode.Immediate,
            ColumnHomogeneous = true
        };

        Add(_grid);
        _childRowIndex = 0;
        _childColumnIndex = 0;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_itemsSource != null)
            {
                _itemsSource.CollectionChanged -= ItemsSourceCollectionChanged;
            }
            Disposable.Dispose();
        }

        base.Dispose(disposing);
    }
}
