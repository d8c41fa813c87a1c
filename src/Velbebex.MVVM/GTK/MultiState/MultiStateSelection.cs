using System.Collections.Generic;

namespace Velbebex.MVVM.GTK.MultiState
{
    /// <summary>Which one of several buttons is selected.</summary>
    public sealed class MultiStateSelection<T>
    {
        private readonly List<T> _items = new List<T>();

        public IReadOnlyList<T> Items => _items;

        public T Selected { get; private set; }

        public void Add(T item) => _items.Add(item);

        /// <summary>Selects the item; returns false when it is not one of the items.</summary>
        public bool Select(T item)
        {
            if (!_items.Contains(item)) return false;
            Selected = item;
            return true;
        }
    }
}
