/*
 * Keeps the items in a List<T> guarded by the single lock _gate. Each member holds the lock only
 * for the list operation and raises events after releasing it, so handlers never run inside the
 * lock. Raise sends CollectionChanged and the property notifications through an ISynchronizer that
 * is looked up lazily in the IoC container and cached once found. Enumeration works on a copy
 * taken under the lock, so callers may change the list while iterating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A thread-safe observable list. Any thread may change it; <see cref="CollectionChanged"/>
    /// and <see cref="PropertyChanged"/> ("Count", "Item[]") are raised on the main thread through
    /// the registered <see cref="ISynchronizer"/> (inline when called on the main thread or when
    /// no synchronizer is registered), in the order the changes were made.
    /// </summary>
    public class SynchronizedCollection<T> : ISynchronizedCollection<T>, IList<T>, IList
    {
        /// <summary>
        /// Also returned as ICollection.SyncRoot, so outside code that locks SyncRoot excludes
        /// every member here.
        /// </summary>
        private readonly object _gate = new object();
        private readonly List<T> _items;
        /// <summary>
        /// Null until GetSynchronizer finds a registered ISynchronizer; after that it is never
        /// replaced.
        /// </summary>
        private ISynchronizer _synchronizer;

        public SynchronizedCollection()
        {
            _items = new List<T>();
        }

        public SynchronizedCollection(IEnumerable<T> items)
        {
            // A null source gives an empty list. The source is copied, so later changes to it do
            // not show here.
            _items = new List<T>(items ?? Enumerable.Empty<T>());
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count
        {
            get
            {
                lock (_gate)
                {
                    return _items.Count;
                }
            }
        }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get
            {
                lock (_gate)
                {
                    return _items[index];
                }
            }
            set
            {
                T old;
                lock (_gate)
                {
                    old = _items[index];
                    _items[index] = value;
                }

                // Passes false because a replace keeps Count the same, so only "Item[]" is
                // announced.
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index), false);
            }
        }

        public void Add(T item)
        {
            int index;
            lock (_gate)
            {
                // The count read under the lock is the index the new item gets. For example,
                // adding to three items reports index 3.
                index = _items.Count;
                _items.Add(item);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
        }

        /// <summary>Adds the items one by one (one notification each).</summary>
        public void AddRange(IEnumerable<T> items)
        {
            // ToList reads the whole source before the first Add, so a lazy sequence over this
            // collection is not affected by the adds. Each Add takes the lock separately, so other
            // threads' changes may fall between items.
            foreach (var item in items.ToList())
            {
                Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (_gate)
            {
                _items.Insert(index, item);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
        }

        public bool Remove(T item)
        {
            int index;
            lock (_gate)
            {
                // Only the first equal item is removed, using the default equality of
                // List.IndexOf.
                index = _items.IndexOf(item);
                if (index < 0)
                {
                    // Returning inside the lock releases it; a missing item raises no event.
                    return false;
                }

                _items.RemoveAt(index);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index), true);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item;
            lock (_gate)
            {
                item = _items[index];
                _items.RemoveAt(index);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index), true);
        }

        public void Move(int oldIndex, int newIndex)
        {
            T item;
            lock (_gate)
            {
                // newIndex is a position in the list after the removal. For example, [a,b,c] with
                // Move(0,2) becomes [b,c,a], reported as a Move from 0 to 2.
                item = _items[oldIndex];
                _items.RemoveAt(oldIndex);
                _items.Insert(newIndex, item);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex), false);
        }

        public void Clear()
        {
            lock (_gate)
            {
                // Clearing an already empty list raises nothing.
                if (_items.Count == 0)
                {
                    return;
                }

                _items.Clear();
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        /// <summary>Replaces the whole content with one Reset notification.</summary>
        public void Reset(IEnumerable<T> items)
        {
            // The source is read before taking the lock, so enumerating it never runs under _gate.
            // A Reset is raised even when both the old and new contents are empty.
            var list = items?.ToList() ?? new List<T>();
            lock (_gate)
            {
                _items.Clear();
                _items.AddRange(list);
            }

            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        public bool Contains(T item)
        {
            lock (_gate)
            {
                return _items.Contains(item);
            }
        }

        public int IndexOf(T item)
        {
            lock (_gate)
            {
                return _items.IndexOf(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_gate)
            {
                _items.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>Enumerates a snapshot, so the list may change while it is being enumerated.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;
            lock (_gate)
            {
                // The copy is taken under the lock; later changes do not affect an enumeration
                // already in progress.
                snapshot = _items.ToList();
            }

            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => true;

        object ICollection.SyncRoot => _gate;

        object IList.this[int index]
        {
            get => this[index];
            // The cast throws for a value that is not a T.
            set => this[index] = (T)value;
        }

        int IList.Add(object value)
        {
            Add((T)value);
            return Count - 1;
        }

        /// <summary>
        /// Values that are not T, including null, are reported as absent; they cannot be in the
        /// list through this interface.
        /// </summary>
        bool IList.Contains(object value) => value is T item && Contains(item);

        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        void IList.Remove(object value)
        {
            if (value is T item)
            {
                Remove(item);
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            lock (_gate)
            {
                ((ICollection)_items).CopyTo(array, index);
            }
        }

        private void Raise(NotifyCollectionChangedEventArgs args, bool countChanged)
        {
            // Captures args and countChanged, so the same notification can run now or later on the
            // main thread.
            void Notify()
            {
                CollectionChanged?.Invoke(this, args);
                if (countChanged)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                }

                // Sent on every change, because each kind of change alters what the indexer
                // returns.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }

            var synchronizer = GetSynchronizer();
            // Runs the handlers inline when no synchronizer is registered or the caller is already
            // on the main thread, so the events arrive before the changing method returns.
            if (synchronizer == null || synchronizer.IsMainThread)
            {
                Notify();
            }
            else
            {
                // From other threads, the notification is handed to InvokeOnMainThread. When it
                // runs is up to the synchronizer.
                synchronizer.InvokeOnMainThread(Notify);
            }
        }

        private ISynchronizer GetSynchronizer()
        {
            // Resolved on first use rather than in the constructor, so a collection created before
            // ISynchronizer is registered still finds it later. Until then, every Raise checks the
            // registry again.
            if (_synchronizer == null && VelbebexIoC.Default.IsRegistered<ISynchronizer>())
            {
                _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
            }

            return _synchronizer;
        }
    }
}
