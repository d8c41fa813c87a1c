using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.ViewModels.Services.Lifetime
{
    /// <summary>
    /// Handles exceptions that escape work run through the synchronizer or the GLib main loop:
    /// they are written to the log, and the program carries on.
    /// </summary>
    public sealed class LoggingExceptionHandler : ISynchronizedExceptionHandler
    {
        private int _count;

        /// <summary>How many exceptions have been handled.</summary>
        public int Count => _count;

        /// <summary>The last exception handled, or null.</summary>
        public Exception LastException { get; private set; }

        public void Handle(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            System.Threading.Interlocked.Increment(ref _count);
            LastException = exception;
            ReactiveTracer.WriteLine(TraceLevel.Error, "Unhandled exception: " + exception, "Application");
        }
    }
}
