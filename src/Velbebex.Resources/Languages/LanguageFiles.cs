using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velbebex.Resources.Languages
{
    /// <summary>The string files of the languages: resources/strings/&lt;culture&gt;.txt.</summary>
    public static class LanguageFiles
    {
        /// <summary>The language every key has a text in.</summary>
        public const string Fallback = "en";

        /// <summary>The file of a culture name, e.g. "en" gives resources/strings/en.txt.</summary>
        public static string PathOf(string cultureName) => Path.Combine(ResourcePaths.Strings, cultureName + ".txt");

        /// <summary>The culture names that have a file, sorted.</summary>
        public static IReadOnlyList<string> CultureNames =>
            Directory.Exists(ResourcePaths.Strings)
                ? Directory.GetFiles(ResourcePaths.Strings, "*.txt").Select(Path.GetFileNameWithoutExtension)
                    .OrderBy(n => n, StringComparer.Ordinal).ToList()
                : (IReadOnlyList<string>)new[] { Fallback };
    }
}
