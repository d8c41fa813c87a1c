using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Text;

namespace Velbebex.MVVM.Resources
{
    /// <summary>
    /// The application's strings and resource objects. Strings are read from text files
    /// <c>resources/strings/&lt;culture&gt;.txt</c> (UTF-8, one <c>key=text</c> per line, <c>#</c> starts a
    /// comment, <c>\n</c> in a text is a line break); <c>en.txt</c> is the fallback for every culture.
    /// A key that is missing gives the key itself. Besides plain keys, <see cref="GetString"/> accepts
    /// <c>"{}text"</c> (the literal text) and <c>"{Key}rest"</c> (the text of Key followed by rest).
    /// </summary>
    public class Localizer
    {
        /// <summary>The culture whose file is the fallback.</summary>
        public const string FallbackCultureName = "en";

        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private readonly object _sync = new object();
        private readonly string _stringsDirectory;
        private readonly string _resourcesDirectory;
        private readonly Subject<CultureInfo> _cultureChanged = new Subject<CultureInfo>();
        private readonly Dictionary<string, string> _fallback;
        private Dictionary<string, string> _current;
        private Dictionary<string, string> _files;
        private CultureInfo _culture;

        /// <summary>Reads the strings from the program's resources/strings folder.</summary>
        public Localizer()
            : this(FindResourcesDirectory())
        {
        }

        /// <summary>Reads the strings from <paramref name="resourcesDirectory"/>/strings.</summary>
        public Localizer(string resourcesDirectory)
        {
            _resourcesDirectory = resourcesDirectory;
            _stringsDirectory = resourcesDirectory == null ? null : Path.Combine(resourcesDirectory, "strings");
            _fallback = ReadStrings(FallbackCultureName);
            _culture = CultureInfo.GetCultureInfo(FallbackCultureName);
            _current = _fallback;
        }

        /// <summary>Raised (with the new culture) after the language has changed.</summary>
        public IObservable<CultureInfo> CultureChanged => _cultureChanged;

        /// <summary>The language of the strings. Setting it loads that language's file and raises <see cref="CultureChanged"/>.</summary>
        public CultureInfo CurrentCulture
        {
            get => _culture;
            set => SetCulture(value);
        }

        /// <summary>The cultures that have a strings file.</summary>
        public IReadOnlyList<CultureInfo> AvailableCultures
        {
            get
            {
                var cultures = new List<CultureInfo>();
                if (_stringsDirectory != null && Directory.Exists(_stringsDirectory))
                {
                    foreach (var file in Directory.GetFiles(_stringsDirectory, "*.txt").OrderBy(f => f))
                    {
                        try
                        {
                            cultures.Add(CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(file)));
                        }
                        catch (CultureNotFoundException)
                        {
                        }
                    }
                }
                if (cultures.All(c => c.Name != FallbackCultureName))
                    cultures.Insert(0, CultureInfo.GetCultureInfo(FallbackCultureName));
                return cultures;
            }
        }

        /// <summary>Changes the language (by culture name, e.g. "en" or "de-DE").</summary>
        public void SetCulture(string cultureName) => SetCulture(CultureInfo.GetCultureInfo(cultureName));

        /// <summary>Changes the language.</summary>
        public void SetCulture(CultureInfo culture)
        {
            if (culture == null) throw new ArgumentNullException(nameof(culture));
            lock (_sync)
            {
                _culture = culture;
                _current = ReadStrings(culture.Name);
                if (_current.Count == 0 && culture.TwoLetterISOLanguageName != culture.Name)
                    _current = ReadStrings(culture.TwoLetterISOLanguageName);
                if (_current.Count == 0) _current = _fallback;
            }
            _cultureChanged.OnNext(culture);
        }

        /// <summary>Whether the current language or the fallback has the key.</summary>
        public bool HasString(string key)
        {
            lock (_sync)
            {
                return key != null && (_current.ContainsKey(key) || _fallback.ContainsKey(key));
            }
        }

        /// <summary>
        /// The text of a key in the current language; <c>"{}text"</c> gives text, <c>"{Key}rest"</c> the
        /// text of Key followed by rest, and a missing key gives the key itself.
        /// </summary>
        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key)) return string.Empty;
            if (key.StartsWith("\\{}", StringComparison.Ordinal)) return key.Substring(3);
            if (key.StartsWith("{}", StringComparison.Ordinal)) return key.Substring(2);
            if (key[0] == '{')
            {
                var end = key.IndexOf('}');
                if (end > 1)
                    return Lookup(key.Substring(1, end - 1)) + key.Substring(end + 1);
            }
            return Lookup(key);
        }

        /// <summary>The text of a key, with <paramref name="args"/> put into its {0}-style placeholders.</summary>
        public string GetString(string key, params object[] args)
        {
            var text = GetString(key);
            if (args == null || args.Length == 0) return text;
            try
            {
                return string.Format(CurrentCulture, text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        /// <summary>
        /// A resource object: the bytes of a file under resources/ named after the key (images, sounds),
        /// or the text of a string key (a key that has a text gives its text). A key naming an image that
        /// does not exist gives a blank image;
        /// any other missing key gives the key itself.
        /// </summary>
        public object GetObject(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            var image = LooksLikeImage(key);
            if (HasString(key)) return GetString(key);
            var file = FindFile(key);
            if (file != null)
            {
                try
                {
                    return File.ReadAllBytes(file);
                }
                catch (IOException)
                {
                }
            }
            return image ? (byte[])BlankPng.Clone() : GetString(key);
        }

        /// <summary>Binds a widget property (given by <paramref name="target"/>) to a key: see GLibLocalizationExtensions.</summary>
        public IDisposable Localize(Gtk.Widget widget, Expression<Func<object>> target, string key)
        {
            return GTK.GLibLocalizationExtensions.Localize(widget, target, key);
        }

        /// <summary>Binds the widget's text to a key: see GLibLocalizationExtensions.</summary>
        public IDisposable Localize(Gtk.Widget widget, string key)
        {
            return GTK.GLibLocalizationExtensions.Localize(widget, key);
        }

        private string Lookup(string key)
        {
            lock (_sync)
            {
                if (_current.TryGetValue(key, out var text) || _fallback.TryGetValue(key, out text))
                    return text;
            }
            return key;
        }

        private Dictionary<string, string> ReadStrings(string cultureName)
        {
            var strings = new Dictionary<string, string>(StringComparer.Ordinal);
            if (_stringsDirectory == null) return strings;
            var path = Path.Combine(_stringsDirectory, cultureName + ".txt");
            if (!File.Exists(path)) return strings;
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0 || line[0] == '#') continue;
                var equals = line.IndexOf('=');
                if (equals <= 0) continue;
                strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
            }
            return strings;
        }

        private string FindFile(string key)
        {
            if (_resourcesDirectory == null || !Directory.Exists(_resourcesDirectory)) return null;
            lock (_sync)
            {
                if (_files == null)
                {
                    _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var file in Directory.GetFiles(_resourcesDirectory, "*", SearchOption.AllDirectories))
                    {
                        if (file.StartsWith(_stringsDirectory ?? "\0", StringComparison.Ordinal)) continue;
                        var name = Path.GetFileNameWithoutExtension(file);
                        var folder = Path.GetFileName(Path.GetDirectoryName(file));
                        foreach (var alias in new[] { name, Path.GetFileName(file), folder + "." + name })
                        {
                            if (!_files.ContainsKey(alias)) _files[alias] = file;
                        }
                    }
                }
                if (_files.TryGetValue(key, out var found)) return found;
                var dot = key.IndexOf('.');
                if (dot > 0 && _files.TryGetValue(key.Substring(dot + 1), out found)) return found;
                return null;
            }
        }

        private static bool LooksLikeImage(string key) =>
            key.IndexOf("Image", StringComparison.OrdinalIgnoreCase) >= 0 ||
            key.IndexOf("Icon", StringComparison.OrdinalIgnoreCase) >= 0 ||
            key.IndexOf("Logo", StringComparison.OrdinalIgnoreCase) >= 0 ||
            System.Text.RegularExpressions.Regex.IsMatch(key, @"_\d+x\d+$");

        private static string FindResourcesDirectory()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            for (var i = 0; i < 8 && directory != null; i++)
            {
                var candidate = Path.Combine(directory, "resources");
                if (Directory.Exists(Path.Combine(candidate, "strings"))) return candidate;
                var trimmed = directory.TrimEnd(Path.DirectorySeparatorChar);
                directory = trimmed.Length == 0 ? null : Path.GetDirectoryName(trimmed);
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources");
        }
    }
}
