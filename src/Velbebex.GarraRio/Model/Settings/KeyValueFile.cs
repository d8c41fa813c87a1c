using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>
    /// Reads and writes the plain "key=value" files of the settings folder. A line's value may
    /// hold '=' and is kept as written; keys are trimmed.
    /// </summary>
    public static class KeyValueFile
    {
        /// <summary>The pairs of the file; empty when it is missing or unreadable.</summary>
        public static Dictionary<string, string> Read(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            try
            {
                if (!File.Exists(path)) return values;
                foreach (var line in File.ReadAllLines(path))
                {
                    var at = line.IndexOf('=');
                    if (at <= 0) continue;
                    values[line.Substring(0, at).Trim()] = Unescape(line.Substring(at + 1));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Settings not read from " + path + ": " + e.Message);
            }

            return values;
        }

        /// <summary>Writes the pairs; returns false when the file could not be written.</summary>
        public static bool Write(string path, IEnumerable<KeyValuePair<string, string>> values)
        {
            try
            {
                var directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                File.WriteAllLines(path, values.Select(p => p.Key + "=" + Escape(p.Value)));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Settings not written to " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>Line breaks become "\n" so that one value stays on one line.</summary>
        public static string Escape(string value) =>
            (value ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        public static string Unescape(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('\\') < 0) return value ?? string.Empty;
            var result = new System.Text.StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    var n = value[++i];
                    result.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }
    }
}
