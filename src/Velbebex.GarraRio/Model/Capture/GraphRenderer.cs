using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Draws a buffer with Cairo into an RGBA image: background, 10 × 8 division grid, axis
    /// labels, and one trace per enabled channel in the channel's colour, within the zoom window.
    /// In spectrum mode each trace is the channel's magnitude spectrum in dBV.
    /// </summary>
    public sealed class GraphRenderer
    {
        public const int HorizontalDivisions = 10;
        public const int VerticalDivisions = 8;

        public uint BackgroundColour { get; set; } = 0xFFFFFF;

        public uint GridColour { get; set; } = 0xD0D0D0;

        public uint AxisTextColour { get; set; } = 0x404040;

        public int SpectrumBins { get; set; } = 2048;

        public double SpectrumTopDb { get; set; } = 20;

        public double SpectrumBottomDb { get; set; } = -140;

        /// <summary>
        /// When set, spectrum mode draws these values (channel, samples and sample interval in, one value a
        /// point out, already in <see cref="SpectrumUnit"/>) instead of its own dBV magnitudes.
        /// </summary>
        public Func<int, float[], double, double[]> SpectrumDisplay { get; set; }

        /// <summary>When set, the fraction of the full frequency span at a fraction of the spectrum's X axis (as <see cref="SpectrumDisplay"/> drew it).</summary>
        public Func<double, double> SpectrumAxis { get; set; }

        /// <summary>The unit of the spectrum's Y axis, between SpectrumBottomDb and SpectrumTopDb.</summary>
        public string SpectrumUnit { get; set; } = "dBV";

        /// <summary>The width of the traces in pixels; the settings' trace line thickness sets it.</summary>
        public double TraceLineWidth { get; set; } = 1.5;

        /// <summary>
        /// Drawn over the traces of a scope graph, in order, with the buffer, the image size and the
        /// zoom (e.g. the decoded serial packets). Add at start-up.
        /// </summary>
        public List<Action<Cairo.Context, CaptureBuffer, int, int, ZoomState>> Overlays { get; } = new List<Action<Cairo.Context, CaptureBuffer, int, int, ZoomState>>();

        /// <summary>Raised when what the overlays draw has changed (also while capture is stopped); the graphs render again.</summary>
        public event EventHandler OverlaysChanged;

        public void RaiseOverlaysChanged() => OverlaysChanged?.Invoke(this, EventArgs.Empty);

        [ThreadStatic]
        private static object _currentView;

        /// <summary>The view (graph) being rendered on this thread, for overlays that differ per view; set by the graph around Render.</summary>
        public static object CurrentView { get => _currentView; set => _currentView = value; }

        public RgbaImage Render(CaptureBuffer buffer, int width, int height, ZoomState zoom, InstrumentKind instrument, double timePerDivision, bool[] channelVisible = null)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            using (var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, width, height))
            {
                using (var cr = new Cairo.Context(surface))
                {
                    SetColour(cr, BackgroundColour);
                    cr.Paint();
                    DrawGrid(cr, width, height);
                    if (buffer != null)
                    {
                        if (instrument == InstrumentKind.Spectrum)
                        {
                            DrawSpectrum(cr, buffer, width, height, zoom, channelVisible);
                        }
                        else
                        {
                            DrawTraces(cr, buffer, width, height, zoom, channelVisible);
                            foreach (var overlay in Overlays.ToArray()) overlay(cr, buffer, width, height, zoom);
                        }
                    }

                    DrawAxisLabels(cr, buffer, width, height, zoom, instrument, timePerDivision);
                }

                surface.Flush();
                return ToRgba(surface, width, height);
            }
        }

        private void DrawGrid(Cairo.Context cr, int width, int height)
        {
            SetColour(cr, GridColour);
            cr.LineWidth = 1;
            for (int i = 0; i <= HorizontalDivisions; i++)
            {
                double x = Math.Round(i * (width - 1) / (double)HorizontalDivisions) + 0.5;
                cr.MoveTo(x, 0);
                cr.LineTo(x, height);
            }

            for (int j = 0; j <= VerticalDivisions; j++)
            {
                double y = Math.Round(j * (height - 1) / (double)VerticalDivisions) + 0.5;
                cr.MoveTo(0, y);
                cr.LineTo(width, y);
            }

            cr.Stroke();
        }

        private void DrawTraces(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom, bool[] channelVisible)
        {
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            cr.LineWidth = TraceLineWidth;
            for (int ch = 0; ch < buffer.Samples.Length; ch++)
            {
                var data = buffer.Samples[ch];
                if (data == null || data.Length == 0 || !IsVisible(channelVisible, ch)) continue;
                var s = buffer.Channels[ch];
                SetColour(cr, s.Colour);
                int n = data.Length;
                // Visible sample span, then one min/max column per pixel when there are more
                // samples than pixels.
                double first = x0 * n, span = vw * n;
                bool started = false;
                for (int px = 0; px < width; px++)
                {
                    int a = (int)Math.Floor(first + px * span / width);
                    int b = (int)Math.Floor(first + (px + 1) * span / width);
                    if (a >= n || float.IsNaN(data[a])) break; // NaN: not arrived yet (streaming)
                    b = Math.Max(a, Math.Min(n - 1, b));
                    float min = data[a], max = data[a];
                    for (int i = a + 1; i <= b; i++)
                    {
                        if (data[i] < min) min = data[i];
                        if (data[i] > max) max = data[i];
                    }

                    double yMin = ToY(s.AxisFraction(min), y0, vh, height);
                    double yMax = ToY(s.AxisFraction(max), y0, vh, height);
                    if (!started) { cr.MoveTo(px, yMin); started = true; }
                    cr.LineTo(px, yMin);
                    if (yMax != yMin) cr.LineTo(px, yMax);
                }

                cr.Stroke();
            }
        }

        /// <summary>Pixel row for a fraction of the full view (0 at its top), in the zoomed view.</summary>
        private static double ToY(double fraction, double y0, double vh, int height)
        {
            return (fraction - y0) / vh * (height - 1);
        }

        private void DrawSpectrum(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom, bool[] channelVisible)
        {
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            cr.LineWidth = 1.2;
            for (int ch = 0; ch < buffer.Samples.Length; ch++)
            {
                var data = buffer.Samples[ch];
                if (data == null || data.Length == 0 || !IsVisible(channelVisible, ch)) continue;
                var mags = SpectrumDisplay?.Invoke(ch, data, buffer.SampleInterval) ?? SpectrumCalculator.Magnitudes(data, SpectrumBins);
                SetColour(cr, buffer.Channels[ch].Colour);
                bool started = false;
                for (int px = 0; px < width; px++)
                {
                    // The largest bin under the pixel column, so narrow peaks stay visible.
                    int bin = (int)((x0 + px * vw / width) * mags.Length);
                    if (bin >= mags.Length) break;
                    int end = Math.Min(mags.Length - 1, Math.Max(bin, (int)((x0 + (px + 1) * vw / width) * mags.Length) - 1));
                    double peak = mags[bin];
                    for (int k = bin + 1; k <= end; k++) peak = Math.Max(peak, mags[k]);
                    double db = SpectrumDisplay != null ? peak : 20 * Math.Log10(Math.Max(1e-12, peak));
                    double frac = (SpectrumTopDb - db) / (SpectrumTopDb - SpectrumBottomDb);
                    double y = (frac - y0) / vh * (height - 1);
                    if (!started) { cr.MoveTo(px, y); started = true; } else cr.LineTo(px, y);
                }

                cr.Stroke();
            }
        }

        private void DrawAxisLabels(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom, InstrumentKind instrument, double timePerDivision)
        {
            if (width < 120 || height < 60) return;
            SetColour(cr, AxisTextColour);
            cr.SetFontSize(10);
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double total = instrument == InstrumentKind.Spectrum
                ? (buffer == null ? 0 : 0.5 / buffer.SampleInterval)
                : timePerDivision * HorizontalDivisions;
            string unit = instrument == InstrumentKind.Spectrum ? "Hz" : "s";
            for (int i = 0; i <= HorizontalDivisions; i += 2)
            {
                double fraction = x0 + vw * i / HorizontalDivisions;
                double value = (instrument == InstrumentKind.Spectrum && SpectrumAxis != null ? SpectrumAxis(fraction) : fraction) * total;
                // A start/stop or logarithmic spectrum axis falls between bins: shown to three figures, as the others read.
                if (instrument == InstrumentKind.Spectrum && value > 0) { double step = Math.Pow(10, Math.Floor(Math.Log10(value)) - 2); value = Math.Round(value / step) * step; }
                double x = i * (width - 1) / (double)HorizontalDivisions;
                cr.MoveTo(Math.Min(width - 40, x + 2), height - 3);
                cr.ShowText(Format(value, unit));
            }

            int firstChannel = -1;
            if (buffer != null)
            {
                for (int ch = 0; ch < buffer.Samples.Length; ch++)
                {
                    if (buffer.Samples[ch] != null) { firstChannel = ch; break; }
                }
            }

            if (firstChannel < 0 && instrument != InstrumentKind.Spectrum) return;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            for (int j = 0; j <= VerticalDivisions; j += 2)
            {
                double frac = y0 + vh * j / VerticalDivisions;
                string text;
                if (instrument == InstrumentKind.Spectrum)
                {
                    text = (SpectrumTopDb - frac * (SpectrumTopDb - SpectrumBottomDb)).ToString("0.##", CultureInfo.InvariantCulture) + " " + SpectrumUnit;
                }
                else
                {
                    var s = buffer.Channels[firstChannel];
                    SetColour(cr, s.Colour);
                    text = Format(s.AxisTop - frac * (s.AxisTop - s.AxisBottom), s.Unit);
                }

                double y = j * (height - 1) / (double)VerticalDivisions;
                cr.MoveTo(3, Math.Max(11, Math.Min(height - 14, y + 4)));
                cr.ShowText(text);
            }
        }

        private static bool IsVisible(bool[] channelVisible, int channel) =>
            channelVisible == null || channel >= channelVisible.Length || channelVisible[channel];

        /// <summary>A value with an SI prefix, e.g. 1.5 ms, 200 mV, 10 kHz.</summary>
        public static string Format(double value, string unit)
        {
            if (value == 0) return "0 " + unit;
            string[] prefixes = { "p", "n", "µ", "m", "", "k", "M", "G" };
            int group = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3 + 1e-9);
            group = Math.Max(-4, Math.Min(3, group));
            double scaled = value / Math.Pow(1000, group);
            return scaled.ToString("0.###", CultureInfo.InvariantCulture) + " " + prefixes[group + 4] + unit;
        }

        private static void SetColour(Cairo.Context cr, uint rgb)
        {
            cr.SetSourceRGB(((rgb >> 16) & 0xFF) / 255.0, ((rgb >> 8) & 0xFF) / 255.0, (rgb & 0xFF) / 255.0);
        }

        /// <summary>Cairo's ARGB32 is native-endian premultiplied; the image is opaque, so only the byte order changes.</summary>
        private static RgbaImage ToRgba(Cairo.ImageSurface surface, int width, int height)
        {
            int stride = surface.Stride;
            var src = surface.Data;
            var dst = new byte[width * height * 4];
            bool little = BitConverter.IsLittleEndian;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int s = y * stride + x * 4;
                    int d = (y * width + x) * 4;
                    if (little)
                    {
                        dst[d] = src[s + 2]; dst[d + 1] = src[s + 1]; dst[d + 2] = src[s]; dst[d + 3] = src[s + 3];
                    }
                    else
                    {
                        dst[d] = src[s + 1]; dst[d + 1] = src[s + 2]; dst[d + 2] = src[s + 3]; dst[d + 3] = src[s];
                    }
                }
            }

            return new RgbaImage(width, height, dst);
        }
    }
}
