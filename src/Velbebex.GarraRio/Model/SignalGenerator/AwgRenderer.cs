/*
 * Renders a list of voltage samples as a line plot with Cairo. The plot has a white background, a
 * light 10 by 8 grid and an optional translucent selection band, and it can show a zoomed part of
 * the buffer. The surface pixels are then copied into a tightly packed RGBA byte array. Render
 * does all the drawing and flushes the surface before ToRgba reads its pixel data.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>Draws the AWG buffer (a part of it, for the zoom) on a grid as an RGBA picture.</summary>
    public static class AwgRenderer
    {
        public static RgbaImage Render(IReadOnlyList<double> samples, double maxVolts, int width, int height, double start = 0, double end = 1, double selStart = -1, double selEnd = -1)
        {
            // Clamping to at least one pixel keeps the surface size valid even when the caller
            // passes zero or a negative size.
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            using (var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, width, height))
            {
                using (var cr = new Cairo.Context(surface))
                {
                    cr.SetSourceRGB(1, 1, 1);
                    cr.Paint();
                    cr.SetSourceRGB(0.82, 0.82, 0.82);
                    cr.LineWidth = 1;
                    for (int i = 0; i <= 10; i++)
                    {
                        double x = Math.Round(i * (width - 1) / 10.0) + 0.5;
                        cr.MoveTo(x, 0);
                        cr.LineTo(x, height);
                    }

                    for (int j = 0; j <= 8; j++)
                    {
                        double y = Math.Round(j * (height - 1) / 8.0) + 0.5;
                        cr.MoveTo(0, y);
                        cr.LineTo(width, y);
                    }

                    cr.Stroke();
                    if (selStart >= 0 && selEnd > selStart)
                    {
                        cr.SetSourceRGBA(0.2, 0.4, 1, 0.2);
                        // selStart and selEnd are fractions of the width, so 0.25 to 0.5 on a
                        // 400-pixel picture fills x 100 to 200. The band is drawn before the trace
                        // so the trace stays on top.
                        cr.Rectangle(selStart * width, 0, (selEnd - selStart) * width, height);
                        cr.Fill();
                    }

                    int n = samples.Count;
                    if (n > 0)
                    {
                        cr.SetSourceRGB(0.12, 0.39, 1);
                        cr.LineWidth = 1.5;
                        // start and end are fractions of the buffer. The span is floored at 1e-9,
                        // so an empty or reversed zoom still maps every column to roughly one
                        // position.
                        double span = Math.Max(1e-9, end - start);
                        for (int px = 0; px < width; px++)
                        {
                            double pos = start + span * px / Math.Max(1, width - 1);
                            // Each column takes the nearest sample, with no averaging. With start
                            // 0, end 0.5, width 101 and 201 samples, column 50 gives pos 0.25 and
                            // sample index 50.
                            int i = Math.Max(0, Math.Min(n - 1, (int)Math.Round(pos * (n - 1))));
                            // Maps -maxVolts to the bottom row and +maxVolts to row 0; with
                            // maxVolts 2 and height 101, a 1 V sample lands at y = (1 - 3/4) * 100
                            // = 25.
                            double y = (1 - (samples[i] + maxVolts) / (2 * maxVolts)) * (height - 1);
                            if (px == 0) cr.MoveTo(px, y); else cr.LineTo(px, y);
                        }

                        cr.Stroke();
                    }
                }

                surface.Flush();
                return ToRgba(surface, width, height);
            }
        }

        /// <summary>
        /// Cairo's Argb32 format stores each pixel as a native-endian 32-bit word with alpha in the
        /// top byte, so the bytes sit in memory as B,G,R,A on little-endian machines and A,R,G,B on
        /// big-endian ones; both branches reorder them to R,G,B,A. Rows are read using the surface
        /// stride, which can exceed width * 4, and are written packed.
        /// </summary>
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
