/*
 * Shows one filter item view per item in the view model's Items collection and keeps that row in
 * step as items are added or removed. The constructor builds a horizontal box inside a FixedBox,
 * adds views for the items already present, then subscribes to CollectionChanged. Each item view
 * is made through the view locator and recorded in a dictionary keyed by its view model, so later
 * removals can find it. Item views are also held in a CompositeDisposable, so they are disposed
 * when removed or when this control is disposed.
 */
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;

namespace GarraRio.GTK.SerialDecoding.Table.Controls.Filter;

public class SerialDecodingFilterCollectionView : EventBox
{
    private Box itemsBox;

    private readonly SerialDecodingFilterCollectionViewModel viewModel;

    private readonly CompositeDisposable disposables = [];

    /// <summary>
    /// Links each item view model to the widget built for it. Removal uses this map to find the
    /// widget, and a Reset uses its keys as the list of everything to remove. Item view models
    /// whose view could not be created never appear here.
    /// </summary>
    private readonly Dictionary<SerialDecodingFilterItemViewModel, SerialDecodingFilterItemView> itemViews = [];

    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    public SerialDecodingFilterCollectionView(SerialDecodingFilterCollectionViewModel vm)
    {
        viewModel = vm;
        // The order matters: itemsBox must exist before AddExistingItems packs into it. Items are
        // added before subscribing, so existing items are not added a second time through the Add
        // event.
        this.BuildLayout();
        this.AddExistingItems();
        this.SubscribeToCollection();
    }

    private void AddExistingItems()
    {
        foreach (SerialDecodingFilterItemViewModel item in viewModel.Items)
        {
            this.AddItemView(item);
        }
    }

    private void BuildLayout()
    {
        ((Widget)this).Hexpand = true;
        ((Widget)this).Vexpand = false;
        ((Widget)this).Halign = Align.Fill;
        ((Widget)this).Valign = Align.Fill;
        itemsBox = new Box(Orientation.Horizontal, 0)
        {
            Valign = Align.Start,
            Halign = Align.Fill,
            Vexpand = false,
            Hexpand = true
        };
        FixedBox fixedBox = new FixedBox(true, false)
        {
            Valign = Align.Fill,
            Halign = Align.Fill,
            Vexpand = true,
            Hexpand = true
        };
        ((Container)fixedBox).Add((Widget)itemsBox);
        ((Container)this).Add((Widget)fixedBox);
        ((Widget)this).ShowAll();
    }

    private void SubscribeToCollection()
    {
        ((INotifyCollectionChanged)viewModel.Items).CollectionChanged += OnItemsCollectionChanged;
    }

    private void OnItemsCollectionChanged(object _, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (SerialDecodingFilterItemViewModel item in e.NewItems.OfType<SerialDecodingFilterItemViewModel>())
                {
                    this.AddItemView(item);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Reset:
                // OldItems is null for a Reset, so every view currently tracked is removed. The
                // keys are copied with ToList first because RemoveItemView deletes entries from
                // the dictionary during the loop.
                IEnumerable<SerialDecodingFilterItemViewModel> removedItems = e.OldItems != null
                    ? e.OldItems.OfType<SerialDecodingFilterItemViewModel>()
                    : itemViews.Keys.ToList();
                foreach (SerialDecodingFilterItemViewModel item2 in removedItems)
                {
                    this.RemoveItemView(item2);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException("e");
            // Replace and Move leave the existing item views as they are.
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                break;
        }
    }

    private void AddItemView(SerialDecodingFilterItemViewModel itemViewModel)
    {
        // If the locator returns nothing or a widget of another type, the item is skipped and gets
        // no dictionary entry.
        if (viewLocator.CreateView(((object)itemViewModel).GetType(), new object[1] { itemViewModel }) is not SerialDecodingFilterItemView serialDecodingFilterItemView)
        {
            return;
        }
        ((Widget)serialDecodingFilterItemView).MarginEnd = 5;
        ((Widget)serialDecodingFilterItemView).MarginTop = 5;
        itemsBox.PackStart((Widget)serialDecodingFilterItemView, false, false, 0u);
        // Dictionary.Add throws on a key that is already present, so each item view model can be
        // shown only once.
        itemViews.Add(itemViewModel, serialDecodingFilterItemView);
        disposables.Add(serialDecodingFilterItemView);
    }

    private void RemoveItemView(SerialDecodingFilterItemViewModel itemViewModel)
    {
        // Items that never got a view, or were already removed, are ignored.
        if (!itemViews.TryGetValue(itemViewModel, out SerialDecodingFilterItemView value))
        {
            return;
        }
        ((Container)itemsBox).Remove((Widget)value);
        itemViews.Remove(itemViewModel);
        // CompositeDisposable.Remove also disposes the item it removes, so the widget is disposed
        // as well as unpacked.
        disposables.Remove(value);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ((INotifyCollectionChanged)viewModel.Items).CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnItemsCollectionChanged);
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
