/*
 * Turns capture buffers into CSV text, a header and then one row per buffer. Export writes that
 * text to a file, replacing any existing one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>Writes the buffers' capture times and trigger timestamps as CSV.</summary>
    public static class TriggerTimestampExporter
    {
        public static string ToCsv(IReadOnlyList<CaptureBuffer> buffers)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Buffer,Capture time,Trigger time (s),Delta first (s),Delta previous (s)");
            // first holds the first buffer's trigger time and previous the prior row's. Trigger
            // times 1.0, 1.5 and 2.25 give delta-first 0, 0.5, 1.25 and delta-previous 0, 0.5,
            // 0.75.
            double? first = null, previous = null;
            foreach (var b in buffers)
            {
                first ??= b.TriggerTime;
                double deltaPrevious = previous.HasValue ? b.TriggerTime - previous.Value : 0;
                // Invariant culture and the round-trip "R" format keep the decimal point and full
                // precision in every locale.
                sb.Append(b.Number.ToString(CultureInfo.InvariantCulture)).Append(',')
                  .Append(b.CaptureTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)).Append(',')
                  .Append(b.TriggerTime.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                  .Append((b.TriggerTime - first.Value).ToString("R", CultureInfo.InvariantCulture)).Append(',')
                  .Append(deltaPrevious.ToString("R", CultureInfo.InvariantCulture)).AppendLine();
                previous = b.TriggerTime;
            }

            return sb.ToString();
        }

        public static void Export(IReadOnlyList<CaptureBuffer> buffers, string path)
        {
            File.WriteAllText(path, ToCsv(buffers));
        }
    }
}
