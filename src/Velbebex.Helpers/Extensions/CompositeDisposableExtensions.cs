using System;
using System.Reactive.Disposables;

namespace Velbebex.Helpers.Extensions
{
    /// <summary>
    /// Adds to a CompositeDisposable: an action that runs when the composite is disposed, or several items at once.
    /// </summary>
    public static class CompositeDisposableExtensions
    {
        public static void AddDisposeAction(this CompositeDisposable disposables, Action action)
        {
            if (disposables == null) throw new ArgumentNullException(nameof(disposables));
            if (action != null) disposables.Add(Disposable.Create(action));
        }

        /// <summary>Adds each of <paramref name="items"/> (nulls skipped) to <paramref name="disposables"/>.</summary>
        public static void AddMultipleItems(this CompositeDisposable disposables, System.Collections.Generic.IEnumerable<IDisposable> items)
        {
            if (disposables == null) throw new ArgumentNullException(nameof(disposables));
            if (items == null) return;
            foreach (var item in items)
            {
                if (item != null) disposables.Add(item);
            }
        }
    }
}
