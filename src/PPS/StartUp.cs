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
    public static class StartUp
    {
        /// <summary>
        /// Opens <paramref name="args"/>[0] when it is a path (an associated file through
        /// <see cref="AssociatedFiles"/>, any other through the file loader of <paramref name="files"/>), then
        /// runs <paramref name="showStartUpDialogs"/>, which shows the start-up dialogs. A file that fails to open
        /// is logged and start-up goes on.
        /// </summary>
        public static void Run(string[] args, Action showStartUpDialogs, FileServices files)
        {
            var path = args != null && args.Length > 0 ? args[0] : null;
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    if (AssociatedFiles.IsAssociated(path))
                    {
                        AssociatedFiles.Open(path);
                    }
                    else if (!files.FileLoader.Load(LoadFileSettings.CreateFromProgress(path, true), out _, false))
                    {
                        ReactiveTracer.WriteLine(TraceLevel.Warning, "Start-up file not opened: " + path, "Application");
                    }
                }
                catch (Exception e)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Error, $"Start-up file {path} failed to open: {e}", "Application");
                }
            }

            showStartUpDialogs?.Invoke();
        }
    }
}
