/*
 * Saves and loads masks as line-based text: a marker line, a name line and a channel line, then
 * one comma-separated time, lower, upper triple per point. Save writes exactly that order. Load
 * requires only the marker on the first line and accepts name and channel lines anywhere after it.
 * It treats every other non-blank line as a point and keeps the points in file order without
 * sorting them. Numbers use "R" and the invariant culture, so a comma never serves as a decimal
 * mark.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// Reads and writes mask files: a text file with "Name=", "Channel=" lines, then one
    /// "time,lower,upper" line per point (invariant culture).
    /// </summary>
    public static class MaskFile
    {
        public const string Extension = ".mask";

        public static void Save(Mask mask, string path)
        {
            // The writer replaces any existing file at the path.
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("GarraRioMask=1");
                writer.WriteLine("Name=" + mask.Name);
                writer.WriteLine("Channel=" + mask.ChannelName);
                foreach (MaskPoint p in mask.Points)
                {
                    writer.WriteLine(string.Join(",",
                        p.Time.ToString("R", CultureInfo.InvariantCulture),
                        p.Lower.ToString("R", CultureInfo.InvariantCulture),
                        p.Upper.ToString("R", CultureInfo.InvariantCulture)));
                }
            }
        }

        /// <summary>Reads a mask; throws <see cref="InvalidDataException"/> when the file is not a mask.</summary>
        public static Mask Load(string path)
        {
            string[] lines = File.ReadAllLines(path);
            // Only the marker's prefix is checked; the value after "=" is ignored.
            if (lines.Length == 0 || !lines[0].StartsWith("GarraRioMask=", StringComparison.Ordinal))
            {
                throw new InvalidDataException("Not a mask file: " + path);
            }
            // A file without a name line takes the file name without its extension, and one
            // without a channel line gets channel "A".
            string name = Path.GetFileNameWithoutExtension(path);
            string channel = "A";
            List<MaskPoint> points = new List<MaskPoint>();
            foreach (string line in lines.Skip(1))
            {
                if (line.StartsWith("Name=", StringComparison.Ordinal))
                {
                    // Substring(5) drops the "Name=" prefix. If the line is repeated, the last one
                    // wins; likewise for "Channel=" below.
                    name = line.Substring(5);
                }
                else if (line.StartsWith("Channel=", StringComparison.Ordinal))
                {
                    channel = line.Substring(8);
                }
                else if (!string.IsNullOrWhiteSpace(line))
                {
                    string[] parts = line.Split(',');
                    // Any point line without exactly three numeric fields aborts the whole load,
                    // and the message quotes the line.
                    if (parts.Length != 3
                        || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double t)
                        || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lower)
                        || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double upper))
                    {
                        throw new InvalidDataException("Bad mask point: " + line);
                    }
                    points.Add(new MaskPoint(t, lower, upper));
                }
            }
            return new Mask(name, channel, points);
        }
    }
}
