using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.ViewModels.Helpers
{
    /// <summary>
    /// Helpers for collections of view models.
    /// </summary>
    public static class ViewModelCollectionExtensions
    {
        /// <summary>Removes every item from the collection, then disposes each.</summary>
        public static void ClearAndDispose<T>(this ICollection<T> items) where T : IDisposable
        {
            var removed = items.ToList();
            items.Clear();
            foreach (var item in removed)
            {
                item?.Dispose();
            }
        }

        /// <summary>Removes the item from the collection and disposes it; returns whether it was there.</summary>
        public static bool RemoveAndDispose<T>(this ICollection<T> items, T item) where T : IDisposable
        {
            if (!items.Remove(item))
            {
                return false;
            }

            item?.Dispose();
            return true;
        }
    }
}
