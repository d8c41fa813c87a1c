using System;
using System.Diagnostics;
using System.IO;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Loads a file into the program (reached as Bootstrap.Root().Session.Files.FileLoader). The loading itself is
    /// the files area's: it sets <see cref="Loader"/>. Until it does, a load only reports that the
    /// file could not be opened.
    /// </summary>
    public sealed class FileLoader
    {
        /// <summary>
        /// Loads the file the settings name and returns whether it was loaded; the second
        /// argument is the type of the file. The files area sets it.
        /// </summary>
        public Func<LoadFileSettings, GarraRioFileType, bool> Loader { get; set; }

        /// <summary>Raised after a file has been loaded.</summary>
        public event Action<string> FileLoaded;

        /// <summary>
        /// Loads the file that <paramref name="settings"/> names; <paramref name="fileType"/> gets
        /// its type (from its extension, Data when it has none known). The last argument is kept for the files area. Returns
        /// whether the file was loaded.
        /// </summary>
        public bool Load(LoadFileSettings settings, out GarraRioFileType fileType, bool a)
        {
            fileType = GarraRioFileTypeExtensions.FromPath(settings?.Path) ?? GarraRioFileType.Data;
            if (settings == null || string.IsNullOrEmpty(settings.Path))
            {
                return false;
            }

            if (!File.Exists(settings.Path))
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "File not found: " + settings.Path, "Files");
                return false;
            }

            var loader = Loader;
            if (loader == null)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "No file loader for " + settings.Path, "Files");
                return false;
            }

            if (!loader(settings, fileType))
            {
                return false;
            }

            FileLoaded?.Invoke(settings.Path);
            return true;
        }
    }
}
