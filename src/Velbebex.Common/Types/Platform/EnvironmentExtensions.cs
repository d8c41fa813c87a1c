using System;
using System.IO;

namespace Velbebex.Common.Types.Platform
{
    /// <summary>Folders of the user's environment.</summary>
    public static class EnvironmentExtensions
    {
        /// <summary>
        /// The folder file dialogs start in: the user's documents folder when it exists, else the home
        /// folder (HOME), else the current folder.
        /// </summary>
        public static string GetPath()
        {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!string.IsNullOrEmpty(documents) && Directory.Exists(documents))
            {
                return documents;
            }

            var home = Environment.GetEnvironmentVariable("HOME");
            return !string.IsNullOrEmpty(home) && Directory.Exists(home) ? home : Environment.CurrentDirectory;
        }
    }
}
