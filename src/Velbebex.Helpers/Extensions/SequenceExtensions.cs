using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Helpers.Extensions
{
    /// <summary>Sequence helpers: drop nulls, and the item with the smallest or largest key.</summary>
    public static class SequenceExtensions
    {
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(x => x != null);
        }

        /// <summary>The first item with the smallest key; default for an empty sequence.</summary>
        public static T ElementAtMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey>
        {
            return Pick(source, key, -1);
        }

        /// <summary>The first item with the largest key; default for an empty sequence.</summary>
        public static T ElementAtMax<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey>
        {
            return Pick(source, key, 1);
        }

        private static T Pick<T, TKey>(IEnumerable<T> source, Func<T, TKey> key, int sign) where TKey : IComparable<TKey>
        {
            var found = false;
            T best = default;
            TKey bestKey = default;
            foreach (var item in source)
            {
                var k = key(item);
                if (!found || Math.Sign(k.CompareTo(bestKey)) == sign)
                {
                    best = item;
                    bestKey = k;
                    found = true;
                }
            }

            return best;
        }
    }
}
