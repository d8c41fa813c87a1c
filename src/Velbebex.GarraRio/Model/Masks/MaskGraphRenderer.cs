/*
 * Draws masks in two ways. Render paints a standalone RGBA image: a white background, then the
 * band filled column by column from the mask's TryGetBand, then the waveform on top. Band and
 * waveform share one vertical scale that covers both the samples and the band limits. DrawOverlay
 * instead traces each enabled mask as a translucent closed polygon on a Cairo context. It places
 * the polygon using the buffer's trigger index and sample interval, the channel's own axis mapping
 * and the zoom window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// Draws a channel's waveform with a mask band over it: the band in a light tint of the
    /// channel colour, the waveform as a line in the channel colour.
    /// </summary>
    public static class MaskGraphRenderer
    {
        public static RgbaImage Render(IReadOnlyList<float> samples, double sampleInterval, int triggerIndex, Mask mask, int width, int height, uint colour)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            // Four bytes per pixel, in R, G, B, A order, as Fill and Set write them.
            byte[] pixels = new byte[width * height * 4];
            Fill(pixels, 0xFFFFFF);
            int count = samples?.Count ?? 0;
            // With samples, the time axis spans the buffer relative to the trigger: 1001 samples,
            // trigger 500 and interval 1e-3 give -0.5 to 0.5 s. With no samples, the axis runs
            // from the mask's first point time to its last.
            double tStart = count > 0 ? -triggerIndex * sampleInterval : mask?.Points.FirstOrDefault().Time ?? 0;
            double tEnd = count > 0 ? (count - 1 - triggerIndex) * sampleInterval : mask?.Points.LastOrDefault().Time ?? 1;
            // A single sample or a one-point mask gives zero span. Widening the span to 1 s keeps
            // the column-to-time mapping defined.
            if (tEnd <= tStart)
            {
                tEnd = tStart + 1;
            }
            double min = double.MaxValue;
            double max = double.MinValue;
            for (int i = 0; i < count; i++)
            {
                min = Math.Min(min, samples[i]);
                max = Math.Max(max, samples[i]);
            }
            if (mask != null)
            {
                foreach (MaskPoint p in mask.Points)
                {
                    min = Math.Min(min, p.Lower);
                    max = Math.Max(max, p.Upper);
                }
            }
            // With no samples and no points, min is still above max, so a -1 to 1 scale is used.
            if (min > max)
            {
                min = -1;
                max = 1;
            }
            // Adds a 5% margin on each side, at least 1e-9, so a flat signal still has a nonzero
            // span. Values from 0 to 2 give a scale of -0.1 to 2.1.
            double margin = Math.Max((max - min) * 0.05, 1e-9);
            min -= margin;
            max += margin;
            // Maps a value to a row, with max at row 0 at the top and min at row height-1 at the
            // bottom.
            int Y(double v) => (int)Math.Round((max - v) / (max - min) * (height - 1));
            if (mask != null)
            {
                // The band is a light tint of the waveform's colour.
                uint band = Tint(colour >> 16, 16) | Tint((colour >> 8) & 0xFF, 8) | Tint(colour & 0xFF, 0);
                for (int x = 0; x < width; x++)
                {
                    // Column 0 maps to tStart and the last column to tEnd, linearly in between.
                    double t = tStart + (tEnd - tStart) * x / Math.Max(1, width - 1);
                    if (mask.TryGetBand(t, out double lower, out double upper))
                    {
                        // Rows grow downward, so the upper limit gives the smaller row. The clamps
                        // keep the band inside the image.
                        for (int y = Math.Max(0, Y(upper)); y <= Math.Min(height - 1, Y(lower)); y++)
                        {
                            Set(pixels, width, x, y, band);
                        }
                    }
                }
            }
            int previousY = -1;
            for (int x = 0; x < width && count > 0; x++)
            {
                // Each column takes the nearest sample, so many samples per column are thinned and
                // few are repeated. Peaks between the chosen samples are not drawn.
                int i = (int)Math.Round((double)x / Math.Max(1, width - 1) * (count - 1));
                int y = Math.Max(0, Math.Min(height - 1, Y(samples[i])));
                // Filling from the previous column's row to this one keeps steep edges connected.
                // The first column draws a single pixel.
                int from = previousY < 0 ? y : Math.Min(previousY, y);
                int to = previousY < 0 ? y : Math.Max(previousY, y);
                for (int yy = from; yy <= to; yy++)
                {
                    Set(pixels, width, x, yy, colour);
                }
                previousY = y;
            }
            return new RgbaImage(width, height, pixels);
        }

        /// <summary>
        /// Draws the enabled masks over the scope graph (a <see cref="GraphRenderer.Overlays"/> hook):
        /// each band as a tint of its channel's colour, on that channel's scale, at the zoom.
        /// </summary>
        public static void DrawOverlay(Cairo.Context cr, CaptureBuffer buffer, int width, int height, ZoomState zoom, IEnumerable<Mask> masks)
        {
            // An empty buffer or a non-positive interval draws nothing, since X divides by the
            // interval.
            int n = buffer?.SampleCount ?? 0;
            if (n == 0 || buffer.SampleInterval <= 0)
            {
                return;
            }
            double x0 = zoom?.OffsetX ?? 0, vw = zoom?.VisibleWidth ?? 1;
            double y0 = zoom?.OffsetY ?? 0, vh = zoom?.VisibleHeight ?? 1;
            // Masks with fewer than two points cannot form a band and are skipped.
            foreach (Mask mask in masks.Where(m => m.IsEnabled && m.Points.Count > 1).ToList())
            {
                // The channel comes from the name's first letter, so "B" gives 1, the inverse of
                // SampleExport.ChannelName.
                int ch = string.IsNullOrEmpty(mask.ChannelName) ? -1 : mask.ChannelName[0] - 'A';
                if (ch < 0 || ch >= buffer.Samples.Length || buffer.Samples[ch] == null)
                {
                    continue;
                }
                ChannelCaptureSettings settings = buffer.Channels[ch];
                // Turns time into a sample position from the trigger, then into a fraction of the
                // buffer, then into the zoom window. With n 1000, trigger 500, interval 1e-3, no
                // zoom and t 0, the position is 500, the fraction 0.5, and x is width/2.
                double X(double t) => ((buffer.TriggerIndex + t / buffer.SampleInterval) / n - x0) / vw * width;
                double Y(double v) => (settings.AxisFraction(v) - y0) / vh * (height - 1);
                IReadOnlyList<MaskPoint> points = mask.Points;
                // Thins the points to about two per pixel column: 10000 points at width 1000 give
                // step 5.
                int step = Math.Max(1, points.Count / Math.Max(1, 2 * width));
                // The path runs along the upper limits left to right, then back along the lower
                // limits, and ClosePath joins the ends into one band.
                cr.MoveTo(X(points[0].Time), Y(points[0].Upper));
                for (int i = 0; i < points.Count; i += step)
                {
                    cr.LineTo(X(points[i].Time), Y(points[i].Upper));
                }
                for (int i = points.Count - 1; i >= 0; i -= step)
                {
                    cr.LineTo(X(points[i].Time), Y(points[i].Lower));
                }
                cr.ClosePath();
                uint c = settings.Colour;
                // Alpha 0.2 keeps the waveform visible through the band.
                cr.SetSourceRGBA(((c >> 16) & 0xFF) / 255.0, ((c >> 8) & 0xFF) / 255.0, (c & 0xFF) / 255.0, 0.2);
                cr.Fill();
            }
        }

        private static uint Tint(uint component, int shift)
        {
            // Moves each component three quarters of the way toward 255: 0 becomes 191 and 255
            // stays 255.
            return (uint)(255 - (255 - (component & 0xFF)) * 0.25) << shift;
        }

        private static void Fill(byte[] pixels, uint rgb)
        {
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)(rgb >> 16);
                pixels[i + 1] = (byte)(rgb >> 8);
                pixels[i + 2] = (byte)rgb;
                pixels[i + 3] = 255;
            }
        }

        private static void Set(byte[] pixels, int width, int x, int y, uint rgb)
        {
            int i = (y * width + x) * 4;
            pixels[i] = (byte)(rgb >> 16);
            pixels[i + 1] = (byte)(rgb >> 8);
            pixels[i + 2] = (byte)rgb;
            pixels[i + 3] = 255;
        }
    }
}
