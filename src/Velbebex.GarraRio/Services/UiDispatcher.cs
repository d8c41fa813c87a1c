using System;
using System.Reactive.Concurrency;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Velbebex.GarraRio.Services
{
    /// <summary>
    /// Runs an action on the UI thread through the registered <see cref="ISynchronizer"/>, or at
    /// once when already there or when there is none (tests).
    /// </summary>
    public static class UiDispatcher
    {
        public static void Run(Action action)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<ISynchronizer>())
            {
                var sync = ioc.Resolve<ISynchronizer>();
                if (!sync.IsMainThread)
                {
                    sync.InvokeOnMainThread(action);
                    return;
                }
            }

            action();
        }

        /// <summary>
        /// Queues the action on the UI thread even when called there, so that it runs after the
        /// current event (e.g. a toggle button's own toggle); at once when there is no synchronizer.
        /// </summary>
        public static void Post(Action action)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<ISynchronizer>())
            {
                ioc.Resolve<ISynchronizer>().MainScheduler.Schedule(action);
                return;
            }

            action();
        }
    }
}
