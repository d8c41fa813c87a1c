using System;
using System.Collections.Generic;

namespace Velbebex.Helpers.Extensions.Enumerable
{
    /// <summary>Index lookups for any sequence (arrays included).</summary>
    public static class EnumerableExtensions
    {
        /// <summary>The position of the first item equal to <paramref name="item"/>, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            return FindIndex(source, x => EqualityComparer<T>.Default.Equals(x, item));
        }

        /// <summary>The position of the first item that matches, or -1.</summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var index = 0;
            foreach (var x in source)
            {
                if (predicate(x))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Whether the sequence holds other items, or the same items in another order, than
        /// <paramref name="previous"/>. A null sequence differs from any non-null one.
        /// </summary>
        public static bool HasChangedFrom<T>(this IEnumerable<T> source, IEnumerable<T> previous)
        {
            if (ReferenceEquals(source, previous))
            {
                return false;
            }

            if (source == null || previous == null)
            {
                return true;
            }

            return !System.Linq.Enumerable.SequenceEqual(source, previous);
        }
    }
}
