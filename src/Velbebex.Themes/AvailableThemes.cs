using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.Services.Themes;

namespace Velbebex.Themes
{
    /// <summary>The themes the program ships: one colour file resources/themes/&lt;Name&gt;.txt each.</summary>
    public static class AvailableThemes
    {
        /// <summary>The names of the theme files, sorted (e.g. Dark, Light); empty when the folder is missing.</summary>
        public static IReadOnlyList<string> Names
        {
            get
            {
                var folder = ThemeHelpers.ThemesFolder;
                if (!Directory.Exists(folder))
                {
                    return new string[0];
                }

                return Directory.GetFiles(folder, "*.txt")
                    .Select(Path.GetFileNameWithoutExtension)
                    .OrderBy(n => n, StringComparer.Ordinal)
                    .ToList();
            }
        }

        /// <summary>Whether a theme file of that name exists.</summary>
        public static bool Contains(string name) => Names.Contains(name, StringComparer.OrdinalIgnoreCase);
    }
}
