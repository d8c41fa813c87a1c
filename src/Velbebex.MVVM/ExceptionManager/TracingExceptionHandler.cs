using System;
using System.Diagnostics;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.ExceptionManager
{
    /// <summary>An <see cref="ISynchronizedExceptionHandler"/> that writes the exception to the trace and carries on.</summary>
    public class TracingExceptionHandler : ISynchronizedExceptionHandler
    {
        public void Handle(Exception exception)
        {
            if (exception != null) Trace.TraceError("Unhandled exception: {0}", exception);
        }
    }
}
