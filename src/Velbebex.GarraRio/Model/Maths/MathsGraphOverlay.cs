/*
 * Paints extra traces onto the scope graph in a fixed order, each layer over the one before. The
 * layers are the persistence heat image, faint copies of the other buffers in the overlay
 * selection, the visible reference waveforms, and then the active maths channels computed from the
 * drawn buffer. All layers share one horizontal mapping: the drawn buffer's duration scaled by the
 * zoom window, so they line up in time. The only state kept between calls is the last buffer added
 * to the persistence image, which stops repeated draws of the same buffer from accumulating it
 * twice.
 */
using System;
using System.Globalization;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// Draws this area's traces over the scope graph (a <see cref="GraphRenderer.Overlays"/> hook):
    /// the persistence intensity of successive captures, the overlaid range of stored buffers, the
    /// shown reference waveforms, and the active maths channels computed from the drawn buffer.
    /// </summary>
    public sealed class MathsGraphOverlay
    {
        private readonly MathsModel _maths;
        private readonly ReferenceWaveformsModel _references;
        private readonly PersistenceModel _persistence;
        private readonly WaveformOverlayModel _overlay;
        private readonly CaptureSession _session;
        /// <summary>
        /// Compared by reference, so only a different buffer object is added to the persistence
        /// image again.
        /// </summary>
        private CaptureBuffer _accumulated;

        public MathsGraphOverlay(MathsModel maths, ReferenceWaveformsModel references, PersistenceModel persistence,
            WaveformOverlayModel overlay, CaptureSession session)
        {
            _maths = maths;
            _references = references;
            _persistence = persistence;
            _overlay = overlay;
            _session = session;
        }

        public void Draw(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom)
        {
            // Nothing is drawn for an empty buffer or one without a positive sample interval,
            // because every trace divides time by the duration.
            if (buffer == null || buffer.SampleCount == 0 || buffer.SampleInterval <= 0) return;
            double duration = buffer.SampleCount * buffer.SampleInterval;
            // The first channel that has samples supplies the fallback vertical range for
            // references and maths channels without their own; with no such channel the range is
            // -5 to 5.
            int first = Array.FindIndex(buffer.Samples, s => s != null);
            double low = first < 0 ? -5 : buffer.Channels[first].RangeMin, high = first < 0 ? 5 : buffer.Channels[first].RangeMax;

            if (_persistence.Enabled) DrawPersistence(cr, buffer, width, height);

            if (_overlay.Enabled && _session != null)
            {
                var nav = _session.Navigator;
                // The drawn buffer is excluded so it is not painted twice. Overlaid buffers are
                // drawn at alpha 0.35 against the drawn buffer's duration, so a longer buffer runs
                // past the right edge.
                foreach (var b in _overlay.Select(_session.Buffers.ToList(), nav.OverlayLower, nav.OverlayUpper).Where(b => b != buffer))
                for (int ch = 0; ch < b.Samples.Length; ch++)
                {
                    if (b.Samples[ch] == null) continue;
                    DrawTrace(cr, b.Samples[ch].Select(v => (double)v).ToArray(), b.SampleInterval, 0, duration, b.Channels[ch].AxisBottom, b.Channels[ch].AxisTop, b.Channels[ch].Colour, 0.35, width, height, zoom);
                }
            }

            // A NaN axis limit on a reference means it uses the fallback range from the first
            // channel.
            foreach (var r in _references.References.Where(r => r.IsVisible).ToList())
                DrawTrace(cr, r.DisplaySamples, r.SampleInterval, r.Delay, duration, double.IsNaN(r.AxisMin) ? low : r.AxisMin, double.IsNaN(r.AxisMax) ? high : r.AxisMax, ParseColour(r.Colour), 1, width, height, zoom);

            // Samples are widened to double once per draw and shared by every maths channel.
            // Channels without samples stay null, so list positions still match channel indices.
            var samples = buffer.Samples.Select(ch => ch?.Select(v => (double)v).ToArray()).ToList();
            foreach (var c in _maths.All.Where(c => c.Active).ToList())
            {
                var values = c.Compute(samples, buffer.SampleInterval);
                var range = c.EffectiveRange(_maths.ChannelRange);
                // A NaN range, or one whose Max is not above Min, falls back to the first
                // channel's range; for example (3, 3) becomes (low, high).
                if (double.IsNaN(range.Min) || double.IsNaN(range.Max) || range.Max <= range.Min) range = (low, high);
                DrawTrace(cr, values, buffer.SampleInterval, 0, duration, range.Min, range.Max, ParseColour(c.Colour), 1, width, height, zoom);
            }
        }

        /// <summary>Adds each new buffer's traces to the intensity image once, then paints the image.</summary>
        private void DrawPersistence(Cairo.Context cr, CaptureBuffer buffer, int width, int height)
        {
            // Compared by reference: a new buffer object is accumulated even if its data is equal,
            // while repaints of the same object are not.
            if (!ReferenceEquals(buffer, _accumulated))
            {
                _accumulated = buffer;
                for (int ch = 0; ch < buffer.Samples.Length; ch++)
                {
                    var data = buffer.Samples[ch];
                    if (data == null) continue;
                    double min = buffer.Channels[ch].AxisBottom, max = buffer.Channels[ch].AxisTop;
                    // Samples are normalised across the channel's axis, so 2.5 on an axis from 0
                    // to 5 gives 0.5.
                    _persistence.Accumulate(data.Select(v => (v - min) / (max - min)).ToArray(), width, height);
                }
            }

            var intensity = _persistence.Intensity;
            // The image is only painted when its size matches the graph; while the sizes differ,
            // nothing is painted.
            if (intensity == null || intensity.GetLength(0) != width || intensity.GetLength(1) != height) return;
            int stride = width * 4;
            var pixels = new byte[stride * height];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                double i = intensity[x, y];
                if (i <= 0) continue;
                // Heat colours: blue (rare) through green to red (saturated), premultiplied.
                double r = Math.Min(1, Math.Max(0, 2 * i - 1)), g = 1 - Math.Abs(2 * i - 1), b = Math.Max(0, 1 - 2 * i);
                // Alpha rises from 0.3 at the faintest to 1 at full intensity. Traced example: i =
                // 0.5 gives r 0, g 1, b 0 and a 0.65.
                double a = 0.3 + 0.7 * i;
                int o = y * stride + x * 4;
                // Cairo's Argb32 format is a native-endian 32-bit word with alpha in the top byte
                // and colour premultiplied by alpha. BitConverter writes the word in machine byte
                // order to match.
                uint pixel = ((uint)(a * 255) << 24) | ((uint)(r * a * 255) << 16) | ((uint)(g * a * 255) << 8) | (uint)(b * a * 255);
                BitConverter.GetBytes(pixel).CopyTo(pixels, o);
            }

            using (var image = new Cairo.ImageSurface(pixels, Cairo.Format.Argb32, width, height, stride))
            {
                cr.SetSourceSurface(image, 0, 0);
                cr.Paint();
            }
        }

        /// <summary>
        /// One trace: sample i at time delay + i·dt of the graph's duration, value min at the bottom
        /// and max at the top of the full view, within the zoom window.
        /// </summary>
        private static void DrawTrace(Cairo.Context cr, double[] values, double dt, double delay, double duration,
            double min, double max, uint colour, double alpha, int width, int height, ZoomState zoom)
        {
            // Time maps to x as a fraction of the duration, shifted and scaled by the zoom window
            // (the whole graph when zoom is null). Value maps to y with max at the top.
            if (values == null || values.Length == 0 || dt <= 0) return;
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            cr.SetSourceRGBA(((colour >> 16) & 0xFF) / 255.0, ((colour >> 8) & 0xFF) / 255.0, (colour & 0xFF) / 255.0, alpha);
            cr.LineWidth = 1.5;
            // Decimates to roughly four points per pixel column at most: 100 000 samples on an
            // 800-pixel graph give a step of 31.
            int step = Math.Max(1, values.Length / Math.Max(1, 4 * width));
            bool started = false;
            for (int i = 0; i < values.Length; i += step)
            {
                double v = values[i];
                // A NaN or infinite value breaks the line, so the next finite sample starts a new
                // subpath.
                if (double.IsNaN(v) || double.IsInfinity(v)) { started = false; continue; }
                double x = ((delay + i * dt) / duration - x0) / vw * (width - 1);
                double y = ((1 - (v - min) / (max - min)) - y0) / vh * (height - 1);
                // Far off-screen points are clamped to one view height above and below, which
                // keeps coordinates bounded when zoomed in or when the range is small.
                y = Math.Max(-height, Math.Min(2 * height, y));
                if (!started) { cr.MoveTo(x, y); started = true; } else cr.LineTo(x, y);
            }

            cr.Stroke();
        }

        /// <summary>#RRGGBB to 0xRRGGBB; grey when it does not parse.</summary>
        public static uint ParseColour(string colour) =>
            colour != null && colour.StartsWith("#") && uint.TryParse(colour.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint rgb)
                ? rgb : 0x808080;
    }
}
