using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reactive.Subjects;

namespace Velbebex.Common.Types.Configuration
{
    /// <summary>
    /// The user's named settings, kept as text in a file (one <c>name=value</c> a line) and written
    /// back on every change. <see cref="Default"/> uses GarraRio/Settings.txt in the user's
    /// application data folder; a missing or unreadable file gives no values.
    /// </summary>
    public sealed class Settings
    {
        private static readonly Lazy<Settings> DefaultInstance = new Lazy<Settings>(() => new Settings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio", "Settings.txt")));

        private readonly object _sync = new object();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Subject<string> _changed = new Subject<string>();

        /// <summary>Settings kept in <paramref name="filePath"/>; null keeps them in memory only.</summary>
        public Settings(string filePath)
        {
            FilePath = filePath;
            Load();
        }

        /// <summary>The program's settings.</summary>
        public static Settings Default => DefaultInstance.Value;

        public string FilePath { get; }

        /// <summary>The name of each setting that changes.</summary>
        public IObservable<string> Changed => _changed;

        /// <summary>The value of <paramref name="name"/> as <typeparamref name="T"/>, or <paramref name="defaultValue"/>.</summary>
        public T Get<T>(string name, T defaultValue = default)
        {
            string text;
            lock (_sync)
            {
                if (!_values.TryGetValue(name, out text))
                {
                    return defaultValue;
                }
            }

            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return type.IsEnum
                    ? (T)Enum.Parse(type, text)
                    : (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        /// <summary>Sets <paramref name="name"/>, saves the file and reports the change.</summary>
        public void Set<T>(string name, T value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            lock (_sync)
            {
                if (_values.TryGetValue(name, out var old) && old == text)
                {
                    return;
                }

                _values[name] = text;
                Save();
            }

            _changed.OnNext(name);
        }

        private void Load()
        {
            if (FilePath == null || !System.IO.File.Exists(FilePath))
            {
                return;
            }

            try
            {
                foreach (var line in System.IO.File.ReadAllLines(FilePath))
                {
                    var eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        _values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void Save()
        {
            if (FilePath == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var lines = new List<string>();
                foreach (var pair in _values)
                {
                    lines.Add(pair.Key + "=" + pair.Value);
                }

                System.IO.File.WriteAllLines(FilePath, lines);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
