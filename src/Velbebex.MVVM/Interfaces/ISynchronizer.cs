using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Runs work on the GTK main thread or in the background. A call made on the main thread runs
    /// inline, so a caller on the main thread may wait on the returned task.
    /// </summary>
    public interface ISynchronizer
    {
        /// <summary>A scheduler whose work runs on the GLib main loop.</summary>
        IScheduler MainScheduler { get; }

        /// <summary>A scheduler for background work.</summary>
        IScheduler BackgroundScheduler { get; }

        /// <summary>Whether the calling thread is the main thread.</summary>
        bool IsMainThread { get; }

        /// <summary>
        /// Runs the action on the main thread: inline when called there, else queued without waiting.
        /// The task completes when the action has run (callers may ignore it).
        /// </summary>
        Task InvokeOnMainThread(Action action);

        /// <summary>Runs the action on the main thread; the task completes when it has run.</summary>
        Task InvokeOnMainThreadAsync(Action action);

        /// <summary>Runs the function on the main thread; the task gives its result.</summary>
        Task<T> InvokeOnMainThreadAsync<T>(Func<T> function);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        void ExecuteOnMainThreadBlocking(Action action);

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        T ExecuteOnMainThreadBlocking<T>(Func<T> function);

        /// <summary>Runs the action on the main thread; the task completes when it has run.</summary>
        Task ExecuteOnMainThreadAsync(Action action);

        /// <summary>Runs the function on the main thread; the task gives its result.</summary>
        Task<T> ExecuteOnMainThreadAsync<T>(Func<T> function);

        /// <summary>Runs the action on a background thread.</summary>
        void InvokeInBackground(Action action);

        /// <summary>Runs the action on a background thread; <paramref name="name"/> names the work for tracing (may be null).</summary>
        void InvokeInBackground(Action action, string name);
    }
}
