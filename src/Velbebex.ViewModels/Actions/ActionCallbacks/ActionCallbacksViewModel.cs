/*
 * Keeps a list of callback item view models in step with the action's callback list, and offers
 * one add button per callback type. The constructor builds the add buttons, fills the items once,
 * then subscribes so that each later change to the callbacks reruns SyncItems. Dispose
 * unsubscribes and disposes every item and button. Items are matched to callbacks by reference, so
 * a callback that moves keeps its view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems;

namespace Velbebex.ViewModels.Actions.ActionCallbacks
{
    /// <summary>
    /// The action's callbacks in the order they run, and the buttons that add a callback.
    /// </summary>
    public class ActionCallbacksViewModel : ActionViewModelBase
    {
        /// <summary>
        /// Owned here: an item is disposed when its callback leaves the action or when this view
        /// model is disposed.
        /// </summary>
        private readonly SynchronizedCollection<ActionCallbackItemViewModel> _items = new SynchronizedCollection<ActionCallbackItemViewModel>();

        public ActionCallbacksViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
            // Every value of ActionCallbackType gets a button, in the enum's declared order.
            foreach (ActionCallbackType type in Enum.GetValues(typeof(ActionCallbackType)))
            {
                AddCallbackItems.Add(new ActionAddCallbackItemViewModel(action, type, Model));
            }
            SyncItems();
            Action.Callbacks.CollectionChanged += OnCallbacksChanged;
        }

        public ObservableCollection<ActionAddCallbackItemViewModel> AddCallbackItems { get; } = new ObservableCollection<ActionAddCallbackItemViewModel>();

        public ISynchronizedCollection<ActionCallbackItemViewModel> CallbackItems => _items;

        private void OnCallbacksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                SyncItems();
            }
        }

        private void SyncItems()
        {
            // Nothing to do when the items already match the callbacks one for one and in order.
            if (_items.Select(i => i.Callback).SequenceEqual(Action.Callbacks))
            {
                return;
            }
            // The list's view follows single adds and removes (a reset drops its views), so the
            // items from the first out-of-order one on are removed and added again in order.
            // Items are kept for callbacks that stay, so an open popover keeps its view model.
            int same = 0;
            // Counts the common prefix; e.g. items A,B,C against callbacks A,C,B gives same = 1,
            // so B and C are removed and then added back as C, B.
            while (same < _items.Count && same < Action.Callbacks.Count && _items[same].Callback == Action.Callbacks[same])
            {
                same++;
            }
            List<ActionCallbackItemViewModel> tail = _items.Skip(same).ToList();
            foreach (ActionCallbackItemViewModel item in tail)
            {
                _items.Remove(item);
                // A callback still on the action keeps its item, which is reused below instead of
                // being disposed.
                if (!Action.Callbacks.Contains(item.Callback))
                {
                    item.Dispose();
                }
            }
            foreach (ActionCallback callback in Action.Callbacks.Skip(same).ToList())
            {
                // Reuses the removed item for this callback if there is one, otherwise makes a new
                // item.
                _items.Add(tail.FirstOrDefault(i => i.Callback == callback) ?? new ActionCallbackItemViewModel(Action, callback, Model));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Action.Callbacks.CollectionChanged -= OnCallbacksChanged;
                foreach (ActionCallbackItemViewModel item in _items.ToList())
                {
                    item.Dispose();
                }
                foreach (ActionAddCallbackItemViewModel item in AddCallbackItems)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
