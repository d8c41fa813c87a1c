using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A collection that raises CollectionChanged for Add, Remove and Reset only (no Replace or
    /// Move), so that listeners handling those three actions see every change.
    /// </summary>
    public class EventSourceCollection<T> : ObservableCollection<T>
    {
        public EventSourceCollection()
        {
        }

        public EventSourceCollection(IEnumerable<T> items) : base(items)
        {
        }

        protected override void SetItem(int index, T item)
        {
            RemoveAt(index);
            Insert(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            var item = this[oldIndex];
            RemoveAt(oldIndex);
            Insert(newIndex, item);
        }
    }
}
