using System.Collections.Generic;
using System.Globalization;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// Custom waveform ranges typed as text: buffer numbers (1-based) and ranges, separated by
    /// commas, e.g. "1-3, 5".
    /// </summary>
    public static class BufferRanges
    {
        /// <summary>
        /// The 0-based indices the text names, in order and once each; null when the text is empty
        /// or names a buffer outside 1..<paramref name="count"/>.
        /// </summary>
        public static IReadOnlyList<int> Parse(string text, int count)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var result = new List<int>();
            foreach (var rawPart in text.Split(',', ';'))
            {
                var part = rawPart.Trim();
                if (part.Length == 0) continue;
                var dash = part.IndexOf('-', 1);
                int first, last;
                if (dash < 0)
                {
                    if (!TryNumber(part, out first)) return null;
                    last = first;
                }
                else if (!TryNumber(part.Substring(0, dash), out first) || !TryNumber(part.Substring(dash + 1), out last))
                {
                    return null;
                }

                if (first > last) (first, last) = (last, first);
                if (first < 1 || last > count) return null;
                for (int n = first; n <= last; n++)
                {
                    if (!result.Contains(n - 1)) result.Add(n - 1);
                }
            }

            return result.Count == 0 ? null : result;
        }

        private static bool TryNumber(string text, out int value) =>
            int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }
}
