/*
 * Collects disposables in one CompositeDisposable and ignores null. Anything added after Dispose
 * is disposed at once by the composite rather than kept.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>The <see cref="IApplicationDisposables"/>: a set disposed together at shutdown.</summary>
    public class ApplicationDisposables : IApplicationDisposables
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public void Add(IDisposable disposable)
        {
            if (disposable != null) _disposables.Add(disposable);
        }

        public void Dispose() => _disposables.Dispose();
    }
}
