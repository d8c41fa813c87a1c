using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The icon set. Callers name an icon by the string "IconsImages.&lt;Name&gt;", whose name ends
    /// with its size (e.g. "IconsImages.Awg_Undo_104x64"). Its art is read from
    /// resources/images/&lt;Name&gt;.png; missing or unreadable art gives a blank transparent
    /// placeholder at the size the name gives (16x16 when the name gives none), never an error.
    /// </summary>
    public static class IconsImages
    {
        public const string Prefix = "IconsImages.";
        public const int DefaultSize = 16;

        private static readonly Regex SizePattern = new Regex(@"_(\d+)x(\d+)(png)?$", RegexOptions.Compiled);
        private static readonly object gate = new object();
        private static readonly Dictionary<string, IconImage> cache = new Dictionary<string, IconImage>(StringComparer.Ordinal);

        /// <summary>
        /// Folder the icon files are read from; tests may point it elsewhere.
        /// </summary>
        public static string ImagesFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "images");

        /// <summary>
        /// "IconsImages.Awg_Undo_104x64" gives "Awg_Undo_104x64"; a name without the prefix is kept.
        /// </summary>
        public static string GetName(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                return string.Empty;
            }

            return resourceId.StartsWith(Prefix, StringComparison.Ordinal) ? resourceId.Substring(Prefix.Length) : resourceId;
        }

        /// <summary>
        /// The size at the end of the name ("_104x64" gives 104 by 64), or 16 by 16.
        /// </summary>
        public static void GetSize(string resourceId, out int width, out int height)
        {
            var match = SizePattern.Match(GetName(resourceId));
            width = height = DefaultSize;
            if (match.Success && int.TryParse(match.Groups[1].Value, out int w) && int.TryParse(match.Groups[2].Value, out int h) && w > 0 && h > 0)
            {
                width = w;
                height = h;
            }
        }

        public static string GetFilePath(string resourceId)
        {
            return Path.Combine(ImagesFolder, GetName(resourceId) + ".png");
        }

        /// <summary>
        /// The icon's RGBA image, cached; a placeholder when its art is missing.
        /// </summary>
        public static IconImage Load(string resourceId)
        {
            string name = GetName(resourceId);
            lock (gate)
            {
                if (cache.TryGetValue(name, out var cached))
                {
                    return cached;
                }
            }

            IconImage image = TryLoadFile(GetFilePath(resourceId)) ?? CreatePlaceholder(resourceId);
            lock (gate)
            {
                cache[name] = image;
            }

            return image;
        }

        /// <summary>
        /// A blank transparent image at the size the name gives.
        /// </summary>
        public static IconImage CreatePlaceholder(string resourceId)
        {
            GetSize(resourceId, out int width, out int height);
            return new IconImage(width, height, new byte[width * height * 4]);
        }

        private static IconImage TryLoadFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                using (var pixbuf = new Gdk.Pixbuf(path))
                {
                    return IconImage.FromPixbuf(pixbuf);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
