using System;
using System.IO;

namespace Velbebex.Resources
{
    /// <summary>Where the program's data files are: the resources folder beside the program.</summary>
    public static class ResourcePaths
    {
        /// <summary>The resources folder.</summary>
        public static string Root => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources");

        /// <summary>The string files, one per language.</summary>
        public static string Strings => Path.Combine(Root, "strings");

        /// <summary>The icon images.</summary>
        public static string Images => Path.Combine(Root, "images");

        /// <summary>The theme colour files.</summary>
        public static string Themes => Path.Combine(Root, "themes");

        /// <summary>The path of an icon image by its file name, e.g. "Delete_64x64.png".</summary>
        public static string Image(string fileName) => Path.Combine(Images, fileName);
    }
}
