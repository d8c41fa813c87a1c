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
    }
}
