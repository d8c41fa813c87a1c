using System;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Receives exceptions that escape work run by the <see cref="ISynchronizer"/> or the GLib main loop.</summary>
    public interface ISynchronizedExceptionHandler
    {
        void Handle(Exception exception);
    }
}
