using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Draws the rulers that are on over a scope graph: the time rulers as vertical lines (seconds
    /// from the buffer's start), each channel's signal rulers as horizontal lines in the channel's
    /// colour, and with the phase rulers on, the partitions of the cycle between the two time rulers,
    /// each labelled with its phase. <see cref="RulerAt"/> finds the ruler under a point, for dragging.
    /// </summary>
    public sealed class RulersGraphOverlay
    {
        private const uint TimeRulerColour = 0x404040;
        private const int GrabDistance = 4;
        private readonly RulersModel _model;

        public RulersGraphOverlay(RulersModel model)
        {
            _model = model;
        }

        public void Draw(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom)
        {
            if (buffer == null || buffer.SampleCount == 0 || buffer.SampleInterval <= 0) return;
            var t = _model.TimeRulers;
            cr.LineWidth = 1;
            cr.SetFontSize(10);
            if (_model.PhaseRulersEnabled && t.IsSecondActive && t.Delta != 0)
            {
                SetColour(cr, TimeRulerColour);
                cr.SetDash(new double[] { 2, 3 }, 0);
                string unit = _model.PhaseBounds().Unit;
                for (int k = 0; k <= _model.PhasePartitions; k++)
                {
                    double time = t.First + k * t.Delta / _model.PhasePartitions;
                    double x = Math.Round(X(time, buffer, width, zoom)) + 0.5;
                    cr.MoveTo(x, 0);
                    cr.LineTo(x, height);
                    cr.Stroke();
                    // Below the top axis label (GraphRenderer draws it on the line at 11 px).
                    cr.MoveTo(x + 2, 24);
                    cr.ShowText(GraphRenderer.Format(_model.PhaseAt(time), unit));
                }

                cr.SetDash(new double[0], 0);
            }

            foreach (var r in _model.SignalRulers.Where(r => Shows(r, buffer)).ToList())
            {
                var s = buffer.Channels[r.ChannelIndex];
                SetColour(cr, s.Colour);
                foreach (var value in r.IsSecondActive ? new[] { r.First, r.Second } : new[] { r.First })
                {
                    double y = Math.Round(Y(value, s, height, zoom)) + 0.5;
                    cr.MoveTo(0, y);
                    cr.LineTo(width, y);
                }

                cr.Stroke();
            }

            if (!t.IsFirstActive) return;
            SetColour(cr, TimeRulerColour);
            foreach (var time in t.IsSecondActive ? new[] { t.First, t.Second } : new[] { t.First })
            {
                double x = Math.Round(X(time, buffer, width, zoom)) + 0.5;
                cr.MoveTo(x, 0);
                cr.LineTo(x, height);
            }

            cr.Stroke();
        }

        /// <summary>
        /// The ruler drawn within a few pixels of (x, y), as the move that puts it at another point
        /// of the graph; null when there is none.
        /// </summary>
        public Action<int, int> RulerAt(CaptureBuffer buffer, int width, int height, ZoomState zoom, int x, int y)
        {
            if (buffer == null || buffer.SampleCount == 0 || buffer.SampleInterval <= 0 || width < 2 || height < 2) return null;
            var t = _model.TimeRulers;
            double duration = buffer.SampleCount * buffer.SampleInterval;
            Func<int, double> time = px => ((zoom?.OffsetX ?? 0) + (zoom?.VisibleWidth ?? 1) * px / (width - 1)) * duration;
            if (t.IsFirstActive && Math.Abs(X(t.First, buffer, width, zoom) - x) <= GrabDistance) return (px, py) => t.First = time(px);
            if (t.IsSecondActive && Math.Abs(X(t.Second, buffer, width, zoom) - x) <= GrabDistance) return (px, py) => t.Second = time(px);
            foreach (var r in _model.SignalRulers.Where(r => Shows(r, buffer)).ToList())
            {
                var s = buffer.Channels[r.ChannelIndex];
                Func<int, double> value = py => s.AxisTop - ((zoom?.OffsetY ?? 0) + (zoom?.VisibleHeight ?? 1) * py / (height - 1)) * (s.AxisTop - s.AxisBottom);
                if (Math.Abs(Y(r.First, s, height, zoom) - y) <= GrabDistance) return (px, py) => r.First = value(py);
                if (r.IsSecondActive && Math.Abs(Y(r.Second, s, height, zoom) - y) <= GrabDistance) return (px, py) => r.Second = value(py);
            }

            return null;
        }

        private static bool Shows(RulerPair r, CaptureBuffer buffer) =>
            r.IsFirstActive && r.ChannelIndex >= 0 && r.ChannelIndex < buffer.Samples.Length && buffer.Samples[r.ChannelIndex] != null;

        /// <summary>Pixel column of a time from the buffer's start.</summary>
        private static double X(double time, CaptureBuffer buffer, int width, ZoomState zoom) =>
            (time / (buffer.SampleCount * buffer.SampleInterval) - (zoom?.OffsetX ?? 0)) / (zoom?.VisibleWidth ?? 1) * (width - 1);

        /// <summary>Pixel row of a channel's value, where its trace is drawn.</summary>
        private static double Y(double value, ChannelCaptureSettings s, int height, ZoomState zoom) =>
            (s.AxisFraction(value) - (zoom?.OffsetY ?? 0)) / (zoom?.VisibleHeight ?? 1) * (height - 1);

        private static void SetColour(Cairo.Context cr, uint rgb) =>
            cr.SetSourceRGB(((rgb >> 16) & 0xFF) / 255.0, ((rgb >> 8) & 0xFF) / 255.0, (rgb & 0xFF) / 255.0);
    }
}
