/*
 * Moves work onto the main thread, which is the thread that constructed the instance, or onto a
 * background scheduler. A main-thread call runs inline when the caller is already on that thread;
 * otherwise it is scheduled on MainScheduler, and a task is completed from inside the work. The
 * Invoke forms send exceptions to the optional handler, while the Async forms put them in the
 * returned task. The Execute forms simply forward to the Async forms.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// The <see cref="ISynchronizer"/> of the GTK front end. The main thread is the thread that creates
    /// the synchronizer (the program creates it at start-up on the GTK thread). Work for the main thread
    /// runs inline when the caller is already on it, otherwise it is queued on the GLib main loop.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        /// <summary>
        /// One completed task is shared by every call that finishes at once.
        /// </summary>
        private static readonly Task Done = Task.FromResult<object>(null);
        private static ISynchronizer _fallback;

        private readonly int _mainThreadId;
        private readonly ISynchronizedExceptionHandler _exceptionHandler;

        public Synchronizer()
            : this(new GLibScheduler(), ThreadPoolScheduler.Instance, null)
        {
        }

        public Synchronizer(IScheduler mainScheduler, IScheduler backgroundScheduler,
            ISynchronizedExceptionHandler exceptionHandler = null)
        {
            MainScheduler = mainScheduler ?? new GLibScheduler();
            BackgroundScheduler = backgroundScheduler ?? ThreadPoolScheduler.Instance;
            _exceptionHandler = exceptionHandler;
            // This id decides which thread counts as main, so constructing an instance on another
            // thread makes that thread the main one.
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// The synchronizer registered in <see cref="IoC.VelbebexIoC.Default"/>, or one made on first use
        /// (on the calling thread) when none is registered.
        /// </summary>
        public static ISynchronizer Current
        {
            get
            {
                var ioc = IoC.VelbebexIoC.Default;
                if (ioc.IsRegistered<ISynchronizer>())
                    return ioc.Resolve<ISynchronizer>();
                // With no registration, the first caller of Current creates the fallback, so that
                // caller's thread becomes the fallback's main thread. Later calls reuse the same
                // instance.
                return LazyInitializer.EnsureInitialized(ref _fallback, () => new Synchronizer());
            }
        }

        public IScheduler MainScheduler { get; }

        public IScheduler BackgroundScheduler { get; }

        public bool IsMainThread => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        public Task InvokeOnMainThread(Action action)
        {
            if (action == null) return Done;
            if (IsMainThread)
            {
                // On the main thread the action runs without Guard, so any exception it throws
                // reaches the caller directly.
                action();
                return Done;
            }
            // RunContinuationsAsynchronously keeps awaiting code from running inside TrySetResult
            // on the GLib loop.
            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainScheduler.Schedule(() =>
            {
                try
                {
                    Guard(action);
                }
                finally
                {
                    // The finally block completes the task even when Guard lets an exception out
                    // because no handler is set.
                    completion.TrySetResult(null);
                }
            });
            return completion.Task;
        }

        public Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync<object>(() =>
            {
                action?.Invoke();
                return null;
            });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                try
                {
                    return Task.FromResult(function());
                }
                catch (Exception e)
                {
                    // A throw on the main thread becomes a faulted task, which matches what the
                    // scheduled path below does.
                    var failed = new TaskCompletionSource<T>();
                    failed.SetException(e);
                    return failed.Task;
                }
            }

            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainScheduler.Schedule(() =>
            {
                try
                {
                    completion.SetResult(function());
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            });
            return completion.Task;
        }

        /// <summary>
        /// Off the main thread this blocks until the loop runs the work. On the main thread the
        /// work runs inline, so it never waits on the loop it is occupying. GetResult rethrows the
        /// work's own exception.
        /// </summary>
        public void ExecuteOnMainThreadBlocking(Action action) => InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();

        public T ExecuteOnMainThreadBlocking<T>(Func<T> function) => InvokeOnMainThreadAsync(function).GetAwaiter().GetResult();

        public Task ExecuteOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(action);

        public Task<T> ExecuteOnMainThreadAsync<T>(Func<T> function) => InvokeOnMainThreadAsync(function);

        public void InvokeInBackground(Action action)
        {
            if (action == null) return;
            BackgroundScheduler.Schedule(() => Guard(action));
        }

        /// <summary>
        /// The name is ignored.
        /// </summary>
        public void InvokeInBackground(Action action, string name) => InvokeInBackground(action);

        private void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (_exceptionHandler != null)
            {
                _exceptionHandler.Handle(e);
            }
        }
    }
}
