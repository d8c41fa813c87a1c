using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Draws the buffer's digital samples over the scope graph (a <see cref="GraphRenderer.Overlays"/>
    /// hook): one row per shown pin of each enabled port, in the pin's colour and the port's display
    /// size, then one row per enabled digital group (a bus with its values, or a stepped analog
    /// line), stacked from the bottom of the graph up.
    /// </summary>
    public sealed class DigitalGraphOverlay
    {
        private const double AxisLabelSpace = 14;
        private readonly ChannelSettingsModel _model;

        public DigitalGraphOverlay(ChannelSettingsModel model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
        }

        public void Draw(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom)
        {
            var words = buffer?.Digital;
            if (words == null || words.Length == 0) return;

            // (pin, group, row height) from the bottom row up: the groups first, then the pins D0 up.
            var rows = new List<Tuple<DigitalPin, DigitalGroup, double>>();
            foreach (var group in _model.DigitalGroups.ToArray().Where(g => g.Enabled && g.Pins.Count > 0).Reverse())
            {
                rows.Add(Tuple.Create((DigitalPin)null, group, 24.0));
            }

            foreach (var port in _model.DigitalPorts.Where(p => p.Enabled && p.Index < _model.DigitalPortCount).Reverse())
            {
                double size = port.DisplaySize == "Small" ? 12 : port.DisplaySize == "Large" ? 26 : 18;
                foreach (var pin in port.Pins.Where(p => p.Enabled).Reverse())
                {
                    rows.Add(Tuple.Create(pin, (DigitalGroup)null, size));
                }
            }

            if (rows.Count == 0) return;
            // The rows take at most half the graph; they shrink to fit.
            double total = rows.Sum(r => r.Item3);
            double scale = Math.Min(1, (height / 2.0) / total);
            double bottom = height - AxisLabelSpace;
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            // Whole-pixel rows and columns, shifted half a pixel, keep the 1-pixel lines crisp.
            cr.Save();
            cr.Translate(0.5, 0.5);
            cr.LineWidth = 1;
            cr.SetFontSize(9);
            foreach (var row in rows)
            {
                double rowHeight = row.Item3 * scale;
                double hi = Math.Round(bottom - rowHeight + 2), lo = Math.Round(bottom - 2);
                if (row.Item1 != null)
                {
                    DrawPin(cr, words, row.Item1, width, x0, vw, hi, lo);
                }
                else
                {
                    DrawGroup(cr, words, row.Item2, width, x0, vw, hi, lo);
                }

                bottom -= rowHeight;
            }

            cr.Restore();
        }

        /// <summary>The samples [a, b] under pixel column px, or a past the end.</summary>
        private static void Column(int n, int px, int width, double x0, double vw, out int a, out int b)
        {
            a = (int)Math.Floor(x0 * n + px * vw * n / width);
            b = Math.Max(a, Math.Min(n - 1, (int)Math.Floor(x0 * n + (px + 1) * vw * n / width)));
        }

        private static void DrawPin(Cairo.Context cr, ushort[] words, DigitalPin pin, int width, double x0, double vw, double hi, double lo)
        {
            SetColour(cr, pin.Colour);
            int n = words.Length;
            for (int px = 0; px < width; px++)
            {
                Column(n, px, width, x0, vw, out int a, out int b);
                if (a >= n) break;
                bool first = pin.Read(words[a]), last = pin.Read(words[b]), both = false;
                for (int i = a + 1; i <= b && !both; i++) both = pin.Read(words[i]) != first;
                if (px == 0) cr.MoveTo(px, first ? hi : lo);
                if (both) { cr.LineTo(px, hi); cr.LineTo(px, lo); }
                cr.LineTo(px, last ? hi : lo);
            }

            cr.Stroke();
            cr.MoveTo(Math.Max(0, width - 34), lo - 1);
            cr.ShowText(pin.Name);
        }

        private static void DrawGroup(Cairo.Context cr, ushort[] words, DigitalGroup group, int width, double x0, double vw, double hi, double lo)
        {
            SetColour(cr, group.Pins[0].Colour);
            int n = words.Length;
            long full = (1L << group.Pins.Count) - 1;
            int segmentStart = 0;
            long segmentValue = 0;
            for (int px = 0; px <= width; px++)
            {
                long value = 0;
                bool end = px == width;
                if (!end)
                {
                    Column(n, px, width, x0, vw, out int a, out int b);
                    end = a >= n;
                    if (!end) value = group.ReadValue(words[b]);
                }

                if (group.DrawStyle == "Analog")
                {
                    if (end) break;
                    double y = lo - (value & full) / (double)Math.Max(1, full) * (lo - hi);
                    if (px == 0) cr.MoveTo(px, y); else cr.LineTo(px, y);
                    continue;
                }

                // Bus: top and bottom lines, a crossing where the value changes, the value in each
                // segment wide enough for it.
                if (px > 0 && (end || value != segmentValue))
                {
                    cr.MoveTo(segmentStart, hi);
                    cr.LineTo(px, hi);
                    cr.MoveTo(segmentStart, lo);
                    cr.LineTo(px, lo);
                    cr.MoveTo(px, hi);
                    cr.LineTo(px, lo);
                    cr.Stroke();
                    string text = group.Format(segmentValue);
                    if (cr.TextExtents(text).Width + 4 < px - segmentStart)
                    {
                        cr.MoveTo(segmentStart + 2, lo - 2);
                        cr.ShowText(text);
                    }

                    segmentStart = px;
                }

                if (end) break;
                segmentValue = value;
            }

            cr.Stroke();
            cr.MoveTo(Math.Max(0, width - 50), lo - 2);
            cr.ShowText(group.Name);
        }

        private static void SetColour(Cairo.Context cr, uint rgb)
        {
            cr.SetSourceRGB(((rgb >> 16) & 0xFF) / 255.0, ((rgb >> 8) & 0xFF) / 255.0, (rgb & 0xFF) / 255.0);
        }
    }
}
