/*
 * Reads and writes maths channels as tab-separated text, one channel per line. Fields appear in
 * the order Name, Formula, Colour, Unit, RangeMin, RangeMax, Scale, Offset. Text fields are
 * backslash-escaped so that tabs and newlines inside them cannot break the line structure. Numbers
 * use the invariant culture and the round-trip format, and an unset value is an empty field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// The saved maths channels, kept between runs in MathsLibrary.txt in the settings folder
    /// (ApplicationData/GarraRio): one channel per line, fields separated by tabs.
    /// </summary>
    public class MathsLibrary
    {
        public MathsLibrary(string filePath = null)
        {
            // With no path given, the file lives under the user's application-data folder.
            FilePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GarraRio", "MathsLibrary.txt");
        }

        public string FilePath { get; }

        public List<MathsChannel> Load()
        {
            var result = new List<MathsChannel>();
            // A missing file means an empty library, not an error.
            if (!File.Exists(FilePath)) return result;
            foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                var f = line.Split('\t');
                // Lines with fewer than seven fields are skipped silently. The eighth field,
                // Offset, is optional and defaults to 0, and an unparsable Scale becomes 1.
                if (f.Length < 7) continue;
                result.Add(new MathsChannel
                {
                    Name = Unescape(f[0]),
                    Formula = Unescape(f[1]),
                    Colour = f[2],
                    Unit = f[3] == "" ? null : Unescape(f[3]),
                    RangeMin = ParseNullable(f[4]),
                    RangeMax = ParseNullable(f[5]),
                    Scale = ParseNullable(f[6]) ?? 1,
                    Offset = f.Length > 7 ? ParseNullable(f[7]) ?? 0 : 0,
                    InLibrary = true
                });
            }

            return result;
        }

        public void Save(IEnumerable<MathsChannel> channels)
        {
            // Creates the folder first so saving works when it does not exist yet; the whole file
            // is then overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, channels.Select(c => string.Join("\t",
                Escape(c.Name), Escape(c.Formula), c.Colour, Escape(c.Unit ?? ""), Format(c.RangeMin), Format(c.RangeMax),
                Format(c.Scale), Format(c.Offset))), Encoding.UTF8);
        }

        private static string Format(double? v) => v.HasValue ? v.Value.ToString("R", CultureInfo.InvariantCulture) : "";

        private static double? ParseNullable(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : (double?)null;

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added for tabs and newlines are not
        /// doubled; a tab becomes backslash-t.
        /// </summary>
        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
    }
}
