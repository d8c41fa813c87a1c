/*
 * Turns a capture buffer into delimited text and can write that text to disk. ToText builds the
 * whole string in memory: one header row, then one row per sample index. It skips channels whose
 * sample array is null in both the header and the rows, so every row has the same columns as the
 * header. The CSV and tab variants only choose the separator, and the Write methods hand the
 * result to a private writer that creates the target folder first. All numbers use the invariant
 * culture, so a comma never appears as a decimal mark inside a CSV field.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// The samples of a buffer as text: CSV (comma-separated) or plain text (tab-separated), a
    /// header row naming the time and the enabled channels with their units, then one row per
    /// sample with its time from the trigger in seconds.
    /// </summary>
    public static class SampleExport
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>The channel's name: "A", "B", ...</summary>
        public static string ChannelName(int index) => ((char)('A' + index)).ToString();

        public static string ToCsv(CaptureBuffer buffer) => ToText(buffer, ",");

        public static string ToTabText(CaptureBuffer buffer) => ToText(buffer, "\t");

        public static void WriteCsv(string path, CaptureBuffer buffer) => Write(path, ToCsv(buffer));

        public static void WriteText(string path, CaptureBuffer buffer) => Write(path, ToTabText(buffer));

        public static string ToText(CaptureBuffer buffer, string separator)
        {
            var text = new StringBuilder();
            // A null buffer yields an empty string, with not even a header row.
            if (buffer == null) return text.ToString();
            text.Append("Time (s)");
            var samples = buffer.Samples ?? new float[0][];
            for (int c = 0; c < samples.Length; c++)
            {
                if (samples[c] == null) continue;
                // The unit comes from the settings at the same index. A missing settings array, a
                // missing entry or an empty unit each fall back to "V".
                var unit = buffer.Channels != null && c < buffer.Channels.Length ? buffer.Channels[c]?.Unit : null;
                text.Append(separator).Append("Channel ").Append(ChannelName(c)).Append(" (").Append(string.IsNullOrEmpty(unit) ? "V" : unit).Append(')');
            }

            text.Append("\r\n");
            var count = buffer.SampleCount;
            for (int i = 0; i < count; i++)
            {
                // Time is measured from the trigger. With TriggerIndex 100 and SampleInterval
                // 1e-6, sample 0 prints -0.0001 and sample 100 prints 0.
                text.Append(((i - buffer.TriggerIndex) * buffer.SampleInterval).ToString("G9", Invariant));
                for (int c = 0; c < samples.Length; c++)
                {
                    if (samples[c] == null) continue;
                    text.Append(separator);
                    // A channel shorter than SampleCount leaves an empty field, so the number of
                    // separators per row stays fixed. "R" writes the float so it reads back to the
                    // same value.
                    if (i < samples[c].Length) text.Append(samples[c][i].ToString("R", Invariant));
                }

                text.Append("\r\n");
            }

            return text.ToString();
        }

        private static void Write(string path, string content)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            // Text is written as UTF-8 without a byte-order mark, replacing any existing file.
            File.WriteAllText(path, content, new UTF8Encoding(false));
        }
    }
}
