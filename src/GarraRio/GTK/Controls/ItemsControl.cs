/*
 * Keeps a vertical, homogeneous box of views in step with a synchronized view-model collection.
 * Existing items get views at construction, and Add, Remove and Reset notifications then create,
 * remove or clear them. The box holds at most one view per view model, and the source subscription
 * is dropped on disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Types.Collections;

namespace GarraRio.GTK.Controls
{
  public class ItemsControl<TViewModel, TView> : Box where TViewModel : ViewModelBase where TView : Gtk.Widget
  {
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

    private readonly CompositeDisposable _disposables             = [];
    /// <summary>
    /// Tracks the live views so that disposing the control also disposes them.
    /// </summary>
    private readonly CompositeDisposable _currentViewsDisposables = [];
    
    private readonly Dictionary<TViewModel, TView>  _currentViews = new(); 
    
    public ItemsControl(ISynchronizedCollection<TViewModel> source) : base(Orientation.Vertical, 0)
    {
      Homogeneous = true;
      
      foreach (var item in source) CreateView(item);
      
      source.CollectionChanged += OnViewModelsChanged;
      
      // Unsubscribes from the source when _disposables is disposed.
      _disposables.Add(Disposable.Create(() => source.CollectionChanged -= OnViewModelsChanged));
    }

    private void OnViewModelsChanged(object _, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
         case NotifyCollectionChangedAction.Add:
          foreach (var item in e.NewItems.OfType<TViewModel>()) CreateView(item);
          break;
        
        case NotifyCollectionChangedAction.Remove:
          foreach (var item in e.OldItems.OfType<TViewModel>()) RemoveView(item);
          break;
        
        case NotifyCollectionChangedAction.Reset:
          Clear();
          break;
      }
    }

    /// <summary>
    /// Skips view models that already have a view, as well as those whose located view is not a
    /// TView.
    /// </summary>
    private void CreateView(TViewModel vm)
    {
      if(_currentViews.TryGetValue(vm, out _))return;

      if(_viewLocator.CreateView(vm.GetType(), [vm]) is not TView vw) return;
      
      _currentViews.Add(vm, vw);
      PackStart(vw, true, true, 0);
      _currentViewsDisposables.Add(vw);
    }

    private void RemoveView(TViewModel vm)
    {
      if(!_currentViews.TryGetValue(vm, out var vw) || !_currentViews.Remove(vm)) return;
      
      Remove(vw);
      _currentViewsDisposables.Remove(vw);
      vw.Dispose();
    }

    /// <summary>
    /// CompositeDisposable.Clear disposes the tracked views after they have left the box.
    /// </summary>
    private void Clear()
    {
      while (Children.Length != 0) Remove(Children[0]);
      
      _currentViews.Clear();
      _currentViewsDisposables.Clear();
    }
    
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables.Dispose();
        _currentViewsDisposables.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
