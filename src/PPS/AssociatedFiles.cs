using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;

namespace PPS
{
    /// <summary>
    /// Associated files: files of kinds handed to the part of the program that owns their kind, by
    /// extension. The program's own data and settings files are associated, so that a second launch
    /// with one hands it to the running instance, which opens it through the file loader.
    /// </summary>
    public static class AssociatedFiles
    {
        private static readonly Dictionary<string, Action<string>> Handlers =
            new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase)
            {
                { "." + GarraRioFileType.Data.GetExtension(), OpenWithLoader },
                { "." + GarraRioFileType.Settings.GetExtension(), OpenWithLoader },
            };

        private static void OpenWithLoader(string path)
        {
            if (!Velbebex.GarraRio.Bootstrap.Root().Session.Files.FileLoader.Load(LoadFileSettings.CreateFromProgress(path, true), out _, false))
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "File not opened: " + path, "Files");
            }
        }

        /// <summary>Whether the path is an associated file.</summary>
        public static bool IsAssociated(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            lock (Handlers)
            {
                return Handlers.ContainsKey(Path.GetExtension(path));
            }
        }

        /// <summary>Opens an associated file with its handler.</summary>
        public static void Open(string path)
        {
            Action<string> open;
            lock (Handlers)
            {
                Handlers.TryGetValue(Path.GetExtension(path ?? string.Empty), out open);
            }

            if (open == null)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "Not an associated file: " + path, "Files");
                return;
            }

            open(path);
        }
    }
}
