using System;

namespace Velbebex.Helpers.Base
{
    /// <summary>An IDisposable that disposes once, through <see cref="Dispose(bool)"/>.</summary>
    public abstract class DisposableBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
