/*
 * Piecewise-linear probe scaling over a table of input/output points, with the text form
 * table:x,y;x,y. ToOutput finds a segment by input through Segment and interpolates. ToInput scans
 * segments by output, since outputs need not be monotonic. Both directions extend the end segments
 * beyond the table, and an invalid table makes both of them the identity.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Piecewise-linear scaling through a table of (input volts, output) rows. The inputs must be
    /// unique and in increasing order and there must be at least two rows. Beyond the first and last
    /// row the end segments are extended.
    /// </summary>
    public sealed class TableProbeScaling : ProbeScaling
    {
        internal const string Prefix = "table:";

        public TableProbeScaling(IEnumerable<ProbeTablePoint> points)
        {
            // The list of points is copied into a read-only list, so rows cannot be added or
            // removed afterwards.
            Points = points.ToList().AsReadOnly();
        }

        public IReadOnlyList<ProbeTablePoint> Points { get; }

        public override bool IsValid => IsValidTable(Points);

        /// <summary>At least two rows, finite values, inputs strictly increasing.</summary>
        public static bool IsValidTable(IReadOnlyList<ProbeTablePoint> points)
        {
            if (points == null || points.Count < 2) return false;
            for (var i = 0; i < points.Count; i++)
            {
                if (!IsFinite(points[i].Input) || !IsFinite(points[i].Output)) return false;
                // Equal or decreasing inputs fail, so every segment has a non-zero input width for
                // ToOutput to divide by.
                if (i > 0 && points[i].Input <= points[i - 1].Input) return false;
            }

            return true;
        }

        public override double ToOutput(double inputVolts)
        {
            if (!IsValid) return inputVolts;
            // Example with points (0,0), (1,10), (2,15): input 1.5 falls in segment 1 and gives 10
            // + 0.5·5 = 12.5. Input -1 uses segment 0 and gives -10.
            var i = Segment(inputVolts, p => p.Input);
            var a = Points[i];
            var b = Points[i + 1];
            return a.Output + (inputVolts - a.Input) * (b.Output - a.Output) / (b.Input - a.Input);
        }

        public override double ToInput(double output)
        {
            if (!IsValid) return output;
            // Outputs may rise or fall; look for the segment that holds the output, else extend the nearest end.
            for (var i = 0; i < Points.Count - 1; i++)
            {
                var a = Points[i];
                var b = Points[i + 1];
                var lo = System.Math.Min(a.Output, b.Output);
                var hi = System.Math.Max(a.Output, b.Output);
                // The first segment whose output range holds the value wins. Flat segments are
                // skipped because they have no single input. With the table above, 12.5 maps back
                // to 1.5.
                if (output >= lo && output <= hi && a.Output != b.Output)
                    return a.Input + (output - a.Output) * (b.Input - a.Input) / (b.Output - a.Output);
            }

            var first = Points[0];
            var second = Points[1];
            var last = Points[Points.Count - 1];
            var beforeLast = Points[Points.Count - 2];
            // Outside every segment, the end whose output is nearer is extended, with ties going
            // to the last. With the table above, 20 is 5 away from 15, so it maps to 1 + 10·1/5 =
            // 3.
            var useFirst = System.Math.Abs(output - first.Output) < System.Math.Abs(output - last.Output);
            var p = useFirst ? first : beforeLast;
            var q = useFirst ? second : last;
            // A flat end segment cannot be inverted, so its input is returned.
            if (p.Output == q.Output) return p.Input;
            return p.Input + (output - p.Output) * (q.Input - p.Input) / (q.Output - p.Output);
        }

        private int Segment(double x, System.Func<ProbeTablePoint, double> key)
        {
            // Returns the first segment whose upper point lies above x, else the last. Values
            // below the table therefore use segment 0 and values above it use the last segment.
            for (var i = 1; i < Points.Count - 1; i++)
            {
                if (x < key(Points[i])) return i - 1;
            }

            return Points.Count - 2;
        }

        private static bool IsFinite(double v) => !double.IsNaN(v) && !double.IsInfinity(v);

        public override string Serialize() =>
            Prefix + string.Join(";", Points.Select(p =>
                p.Input.ToString("R", CultureInfo.InvariantCulture) + "," + p.Output.ToString("R", CultureInfo.InvariantCulture)));

        internal static TableProbeScaling Parse(string text)
        {
            var points = new List<ProbeTablePoint>();
            // Empty entries are dropped, and any malformed row rejects the whole text. Row order
            // and count are not checked here; IsValid reports them.
            foreach (var row in text.Substring(Prefix.Length).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var xy = row.Split(',');
                if (xy.Length != 2) return null;
                if (!double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)) return null;
                if (!double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return null;
                points.Add(new ProbeTablePoint(x, y));
            }

            return new TableProbeScaling(points);
        }
    }
}
