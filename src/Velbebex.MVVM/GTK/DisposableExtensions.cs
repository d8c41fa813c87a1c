using System;
using System.Reactive.Disposables;

namespace Velbebex.MVVM.GTK
{
    /// <summary>Adds disposables to a <see cref="CompositeDisposable"/> in a fluent way.</summary>
    public static class DisposableExtensions
    {
        /// <summary>Adds <paramref name="item"/> to <paramref name="disposables"/> and returns it.</summary>
        public static T DisposeWith<T>(this T item, CompositeDisposable disposables) where T : IDisposable
        {
            if (item != null) disposables?.Add(item);
            return item;
        }
    }
}
