using System;
using System.Reactive.Disposables;

namespace Velbebex.Helpers.Extensions
{
    /// <summary>
    /// Adds an action to a CompositeDisposable that runs when the composite is disposed.
    /// </summary>
    public static class CompositeDisposableExtensions
    {
        public static void AddDisposeAction(this CompositeDisposable disposables, Action action)
        {
            if (disposables == null) throw new ArgumentNullException(nameof(disposables));
            if (action != null) disposables.Add(Disposable.Create(action));
        }
    }
}
