using System;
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
    }
}
