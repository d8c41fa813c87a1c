using System.Collections;
using System.Collections.Generic;

namespace GarraRioViews
{
    /// <summary>A read-only list of exactly one item, for calls that take a list of CSS classes.</summary>
    public sealed class SingleItemList<T> : IReadOnlyList<T>
    {
        private readonly T _item;

        public SingleItemList(T item)
        {
            _item = item;
        }

        public int Count => 1;

        public T this[int index] => index == 0 ? _item : throw new System.ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<T> GetEnumerator()
        {
            yield return _item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
