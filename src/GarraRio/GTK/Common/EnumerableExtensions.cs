using System;
using System.Collections.Generic;
using System.Linq;

namespace GarraRio.GTK.Common
{
    /// <summary>Sequence helpers for the views.</summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> on each item of a copy of the sequence taken first, so the
        /// action may change or empty the source (a list whose items it removes, for example).
        /// </summary>
        public static void DoLazy<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            foreach (var item in source.ToList())
            {
                action(item);
            }
        }
    }
}
