using System;
using System.Threading;

namespace Velbebex.Services
{
    /// <summary>
    /// Throws deliberate, unhandled exceptions, so that the program's crash handling can be tried
    /// from the debug toolbar.
    /// </summary>
    public static class DebugExceptionThrower
    {
        /// <summary>Throws on the calling (main) thread.</summary>
        public static void ThrowOnMain()
        {
            throw new InvalidOperationException("Deliberate crash on the main thread (debug crash generator).");
        }

        /// <summary>Throws on a new background thread, where nothing catches it.</summary>
        public static void ThrowOnBackground()
        {
            var thread = new Thread(() => throw new InvalidOperationException("Deliberate crash on a background thread (debug crash generator)."))
            {
                IsBackground = true,
                Name = "DebugExceptionThrower"
            };
            thread.Start();
        }
    }
}
