using System;

namespace Velbebex.MVVM.Behaviours
{
    /// <summary>A piece of behaviour attached to an object until disposed.</summary>
    public abstract class Behaviour<T> : IDisposable
    {
        protected Behaviour(T target)
        {
            Target = target;
        }

        public T Target { get; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Detach();
        }

        /// <summary>Undoes what the behaviour attached.</summary>
        protected abstract void Detach();
    }
}
