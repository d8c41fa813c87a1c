using System;
using System.Collections.Generic;
using System.IO;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Reads theme colour values from resources/themes/&lt;Theme&gt;.txt, one "Name=value" a line
    /// (value a CSS colour such as #rrggbb), and caches each file.
    /// </summary>
    public static class ThemeHelpers
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, Dictionary<string, string>> themes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Folder the theme files are read from; tests may point it elsewhere.
        /// </summary>
        public static string ThemesFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "themes");

        /// <summary>
        /// Resolves "Theme/Name" to the colour text of Name in that theme, or null when the theme
        /// file or the name is missing.
        /// </summary>
        public static object ResolveResource(string fullResourcePath)
        {
            if (string.IsNullOrEmpty(fullResourcePath))
            {
                return null;
            }

            int slash = fullResourcePath.IndexOf('/');
            string theme = slash < 0 ? Theme.Instance.EffectiveTheme.ToString() : fullResourcePath.Substring(0, slash);
            string name = slash < 0 ? fullResourcePath : fullResourcePath.Substring(slash + 1);
            return GetThemeValues(theme).TryGetValue(name.Trim(), out var value) ? value : null;
        }

        /// <summary>
        /// Every name and value of one theme file; empty when the file is missing.
        /// </summary>
        public static IReadOnlyDictionary<string, string> GetThemeValues(string theme)
        {
            lock (gate)
            {
                if (themes.TryGetValue(theme, out var values))
                {
                    return values;
                }

                values = new Dictionary<string, string>(StringComparer.Ordinal);
                string file = Path.Combine(ThemesFolder, theme + ".txt");
                if (File.Exists(file))
                {
                    foreach (string raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        int eq = line.IndexOf('=');
                        if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal) || eq <= 0)
                        {
                            continue;
                        }

                        values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }

                themes[theme] = values;
                return values;
            }
        }

        /// <summary>
        /// Forgets the cached files, so the next look-up reads them again.
        /// </summary>
        public static void ClearCache()
        {
            lock (gate)
            {
                themes.Clear();
            }
        }
    }
}
