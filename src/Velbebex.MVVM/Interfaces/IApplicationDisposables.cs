using System;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Things that live as long as the application and are disposed when it shuts down.</summary>
    public interface IApplicationDisposables : IDisposable
    {
        void Add(IDisposable disposable);
    }
}
