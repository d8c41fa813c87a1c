using System;
using System.Reactive.Disposables;

namespace Velbebex.MVVM.Base.Bindings
{
    /// <summary>The bindings of a view, disposed together.</summary>
    public sealed class BindingSet : IDisposable
    {
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        public BindingSet Add(IDisposable binding)
        {
            if (binding != null) _bindings.Add(binding);
            return this;
        }

        public int Count => _bindings.Count;

        public void Dispose() => _bindings.Dispose();
    }
}
