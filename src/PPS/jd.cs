using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;

namespace PPS
{
    /// <summary>
    /// The start-up of the main window's content: opens the start-up file, if one was given, and
    /// then shows the start-up dialogs.
    /// </summary>
    public static class jd
    {
        /// <summary>
        /// Opens <paramref name="a"/>[0] when it is a path (an associated file through
        /// <see cref="ake"/>, any other through the file loader of <paramref name="c"/>), then
        /// runs <paramref name="b"/>, which shows the start-up dialogs. A file that fails to open
        /// is logged and start-up goes on.
        /// </summary>
        public static void a(string[] a, Action b, FileServices c)
        {
            var path = a != null && a.Length > 0 ? a[0] : null;
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    if (ake.a(path))
                    {
                        ake.b(path);
                    }
                    else if (!c.hd.gu(LoadFileSettings.CreateFromProgress(path, true), out _, false))
                    {
                        ReactiveTracer.WriteLine(TraceLevel.Warning, "Start-up file not opened: " + path, "Application");
                    }
                }
                catch (Exception e)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Error, $"Start-up file {path} failed to open: {e}", "Application");
                }
            }

            b?.Invoke();
        }
    }
}
