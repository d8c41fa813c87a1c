using System;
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
        private readonly SynchronizedCollection<ActionCallbackItemViewModel> _items = new SynchronizedCollection<ActionCallbackItemViewModel>();

        public ActionCallbacksViewModel(ScopeAction action, ActionsModel model = null) : base(action, model)
        {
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
            if (_items.Select(i => i.Callback).SequenceEqual(Action.Callbacks))
            {
                return;
            }
            foreach (ActionCallbackItemViewModel item in _items.Where(i => !Action.Callbacks.Contains(i.Callback)).ToList())
            {
                _items.Remove(item);
                item.Dispose();
            }
            // Items are kept for callbacks that stay, so an open popover keeps its view model.
            ActionCallbackItemViewModel[] ordered = Action.Callbacks
                .Select(c => _items.FirstOrDefault(i => i.Callback == c) ?? new ActionCallbackItemViewModel(Action, c, Model))
                .ToArray();
            _items.Reset(ordered);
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
