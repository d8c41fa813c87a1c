using System;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Extensions
{
    /// <summary>
    /// Lets a view whose base class has a <c>Disposable</c> member (ThemedButton's composite)
    /// write <c>Disposable.Create(action)</c> for a disposable that runs the action.
    /// </summary>
    public static class CompositeDisposableExtensions
    {
        public static IDisposable Create(this CompositeDisposable _, Action dispose)
        {
            return System.Reactive.Disposables.Disposable.Create(dispose);
        }
    }
}
