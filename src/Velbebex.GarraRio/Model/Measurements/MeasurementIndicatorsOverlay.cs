/*
 * Draws dashed interval edges and level lines over a scope graph for every measurement that is
 * marked as indicated and has an indicator, in its channel's colour. Nothing is drawn while
 * indicators are switched off. Sample indices become pixels through the zoom's horizontal offset
 * and visible width, and levels through the channel's axis fraction and the vertical zoom. Without
 * a zoom state the full range is shown.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Draws the indicators of the measurements selected in the table over a scope graph, while the
    /// measurements' indicators setting is on: dashed lines at the ends of the measured interval and
    /// at the levels used, in the source channel's colour.
    /// </summary>
    public sealed class MeasurementIndicatorsOverlay
    {
        private readonly MeasurementsModel _model;

        public MeasurementIndicatorsOverlay(MeasurementsModel model)
        {
            _model = model;
        }

        public void Draw(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom)
        {
            if (!_model.IndicatorsEnabled || buffer == null) return;
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            // Iterates a copy of the list and skips measurements whose channel has no samples in
            // this buffer.
            foreach (var m in _model.Measurements.ToArray())
            {
                var indicator = m.Indicator;
                int ch = m.ChannelIndex;
                if (!m.IsIndicated || indicator == null || ch < 0 || ch >= buffer.Samples.Length || buffer.Samples[ch] == null || buffer.Samples[ch].Length == 0) continue;
                var s = buffer.Channels[ch];
                double n = buffer.Samples[ch].Length;
                // Index over sample count gives a 0..1 position, then the zoom shifts and scales
                // it: 250 of 1000 samples, offset 0, visible width 0.5 and an 801-pixel graph give
                // pixel 400.
                double xa = (indicator.StartIndex / n - x0) / vw * (width - 1);
                double xb = (indicator.EndIndex / n - x0) / vw * (width - 1);
                // The colour is packed as 0xRRGGBB.
                cr.SetSourceRGB(((s.Colour >> 16) & 0xFF) / 255.0, ((s.Colour >> 8) & 0xFF) / 255.0, (s.Colour & 0xFF) / 255.0);
                cr.LineWidth = 1;
                cr.SetDash(new double[] { 6, 4 }, 0);
                foreach (var x in new[] { xa, xb })
                {
                    // Rounding and adding half a pixel centres the 1-pixel line on a pixel column,
                    // so Cairo draws it sharp rather than smeared over two columns.
                    cr.MoveTo(Math.Round(x) + 0.5, 0);
                    cr.LineTo(Math.Round(x) + 0.5, height);
                }

                foreach (var level in indicator.Levels)
                {
                    double y = (s.AxisFraction(level) - y0) / vh * (height - 1);
                    // Level lines span only the measured interval, clipped to the graph width.
                    cr.MoveTo(Math.Max(0, xa), Math.Round(y) + 0.5);
                    cr.LineTo(Math.Min(width, xb), Math.Round(y) + 0.5);
                }

                cr.Stroke();
                // One stroke draws all of this measurement's lines; clearing the dash afterwards
                // leaves later drawing on the context solid.
                cr.SetDash(new double[0], 0);
            }
        }
    }
}
