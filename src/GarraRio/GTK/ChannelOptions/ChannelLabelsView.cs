using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.ChannelOptions;
using Gtk;

namespace GarraRio.GTK.ChannelOptions
{
  /// <summary>
  ///   ChannelLabelView that maintains a collection of ChannelLabelInformationViews
  /// </summary>
  public class ChannelLabelsView : VBox
  {
    #region Constructors

    public ChannelLabelsView(ISynchronizedCollection<ChannelLabelInformationViewModel> channels)
    {
      // Set up channel model stuff
      _channelsCollection = channels;

      SetupComponents();

      SetupBindings();
    }

    #endregion Constructors

    #region Members

    private readonly ISynchronizedCollection<ChannelLabelInformationViewModel> _channelsCollection;

    private readonly Dictionary<ChannelLabelInformationViewModel, ChannelLabelInformationView> _channelModelToViewMap =
      [];

    private readonly CompositeDisposable _visualDisposer = [];

    #endregion Members

    #region Methods

    private void SetupComponents()
    {
      // Each channel decides on its own whether its row gets the validation marker.
      foreach (var channelViewModel in _channelsCollection)
      {
        var requiresValidation = channelViewModel.RequireValidation != null;

        AddChannelView(channelViewModel, requiresValidation);
      }

      ReorderInformationViews();
    }

    private void AddChannelView(ChannelLabelInformationViewModel? channelViewModel, bool requiresValidation)
    {
      if (channelViewModel == null)
        return;

      // Views are cached per view model, so a channel that comes back reuses its view rather than
      // building another.
      if (!_channelModelToViewMap.TryGetValue(channelViewModel, out var channelView))
      {
        channelView = new ChannelLabelInformationView(channelViewModel, requiresValidation);
        _channelModelToViewMap.Add(channelViewModel, channelView);
      }

      if (channelView is null)
      { 
        return;
      }
      
      // Check view is a child of the viewport as it may exist and not be currently displayed
      if (!Children.Contains(channelView))
        PackStart(channelView, false, false, 0);
    }

    private void ReorderInformationViews()
    {
      // Use our internal map not the children_ field that gets busted up by getting and settings views.
      var rank = 0;
      // Rows are ordered by the model Index rather than collection order; rank counts every model,
      // even one without a view.
      foreach (var channelViewModel in _channelsCollection.OrderBy(model => model.Index))
      {
        if (_channelModelToViewMap.TryGetValue(channelViewModel, out var channelView))
        {
          ReorderChild(channelView, rank);
        }

        rank++;
      }
    }

    private void RemoveInformationView(ChannelLabelInformationViewModel channelViewModel)
    {
      // Removal only detaches the view from the box; it stays in the map and is disposed with this
      // view.
      if (!_channelModelToViewMap.TryGetValue(channelViewModel, out var channelLabelInformationView))
        return;
      
      if (channelLabelInformationView == null)
        return;
      // We may not be displaying all views so we need to check that they are in our collection
      if (Children.Contains(channelLabelInformationView))
        Remove(channelLabelInformationView);
    }

    private void SetupBindings()
    {
      _channelsCollection.CollectionChanged += ViewModelCollectionChangedHandler;
      _visualDisposer.Add(
        Disposable.Create(
          () => _channelsCollection.CollectionChanged -= ViewModelCollectionChangedHandler)
      );
    }

    /// <summary>
    ///   Handler for our models channel collection changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="collectionChangedEventArgs"></param>
    private void ViewModelCollectionChangedHandler(object sender,
      NotifyCollectionChangedEventArgs collectionChangedEventArgs)
    {
      switch (collectionChangedEventArgs.Action)
      {
      case NotifyCollectionChangedAction.Add:
        // As in SetupComponents, each added channel decides validation on its own.
        foreach (var o in collectionChangedEventArgs.NewItems!)
        {
          var channel = o as ChannelLabelInformationViewModel;
          var requiresValidation = false;

          if (channel.RequireValidation != null)
          {
            requiresValidation = true;
          }

          AddChannelView(o as ChannelLabelInformationViewModel, requiresValidation);
        }

        ReorderInformationViews();
        // ShowAll is needed because newly packed rows are not visible yet.
        ShowAll();
        break;

      case NotifyCollectionChangedAction.Remove:
        foreach (var channel in collectionChangedEventArgs.OldItems)
        {
          RemoveInformationView(channel as ChannelLabelInformationViewModel);
        }

        ReorderInformationViews();
        ShowAll();
        break;

      case NotifyCollectionChangedAction.Reset:
        // Reset detaches every known view but leaves the map intact, then shows the rows of the
        // collection's current contents again.
        foreach (var pair in _channelModelToViewMap)
        {
          RemoveInformationView(pair.Key);
        }

        SetupComponents();
        ShowAll();

        break;
      }
    }

    #endregion Methods

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _visualDisposer.Dispose();
        // The cached views are disposed here, including ones removed from the box, since only the
        // map still holds them.
        foreach (var pair in _channelModelToViewMap)
        {
          pair.Value.Dispose();
        }

        _channelModelToViewMap.Clear();
      }

      base.Dispose(disposing);
    }

    #endregion IDisposable
  }
}
