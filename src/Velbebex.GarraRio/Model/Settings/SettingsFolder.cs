using System;
using System.IO;

namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>
    /// The folder the program keeps its settings in: ApplicationData/GarraRio. Tests may point it
    /// elsewhere through <see cref="Path"/>.
    /// </summary>
    public static class SettingsFolder
    {
        private static string _path;

        /// <summary>The settings folder; created on first use of <see cref="File"/>.</summary>
        public static string Path
        {
            get => _path ?? System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio");
            set => _path = value;
        }

        /// <summary>The full path of a file in the settings folder, with the folder created.</summary>
        public static string File(string name)
        {
            var folder = Path;
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Settings folder not available: " + e.Message);
            }

            return System.IO.Path.Combine(folder, name);
        }
    }
}
