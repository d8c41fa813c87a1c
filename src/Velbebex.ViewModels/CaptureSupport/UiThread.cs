using System;
using Velbebex.GarraRio.Services;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>
    /// Runs model notifications that arrive on the capture thread on the UI thread
    /// (see <see cref="UiDispatcher"/>).
    /// </summary>
    internal static class UiThread
    {
        public static void Run(Action action) => UiDispatcher.Run(action);

        public static void Post(Action action) => UiDispatcher.Post(action);
    }
}
