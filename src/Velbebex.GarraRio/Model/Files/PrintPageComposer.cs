/*
 * Renders a print page with Cairo into a new RgbaImage. Compose paints the page white, then draws
 * an optional logo and header text in the top HeaderHeight pixels. The graph goes below at full
 * scale, and footer text fills the last FooterHeight pixels. Paint converts each IImage's RGBA
 * bytes into a Cairo surface first, and ToImage reads the finished surface back in RGBA order.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// Lays out a printed page as an image: a header (logo and title lines), the graph, and a
    /// footer (text lines), on white.
    /// </summary>
    public static class PrintPageComposer
    {
        public const int HeaderHeight = 90;
        public const int FooterHeight = 70;

        public static RgbaImage Compose(int width, int height, IImage graph, IImage logo,
            IReadOnlyList<string> headerLines, IReadOnlyList<string> footerLines)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            using (var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, width, height))
            {
                using (var cr = new Cairo.Context(surface))
                {
                    cr.SetSourceRGB(1, 1, 1);
                    cr.Paint();
                    double x = 10;
                    if (logo != null && logo.Width > 0 && logo.Height > 0)
                    {
                        // The logo fits the header minus 10 px above and below and is never
                        // enlarged, so a 140 px tall logo gets scale 0.5. The header text then
                        // starts 20 px to the right of it.
                        var scale = Math.Min(1.0, (HeaderHeight - 20) / (double)logo.Height);
                        Paint(cr, logo, 10, 10, scale);
                        x += logo.Width * scale + 20;
                    }

                    cr.SetSourceRGB(0.15, 0.15, 0.15);
                    cr.SelectFontFace("Sans", Cairo.FontSlant.Normal, Cairo.FontWeight.Bold);
                    cr.SetFontSize(20);
                    // Header baselines start at y 34 and step 26. Footer baselines start 48 px
                    // above the page bottom and step 20.
                    WriteLines(cr, x, 34, headerLines, 26);
                    if (graph != null) Paint(cr, graph, 0, HeaderHeight, 1);
                    cr.SetSourceRGB(0.25, 0.25, 0.25);
                    cr.SelectFontFace("Sans", Cairo.FontSlant.Normal, Cairo.FontWeight.Normal);
                    cr.SetFontSize(14);
                    WriteLines(cr, 10, height - FooterHeight + 22, footerLines, 20);
                }

                // Flush completes pending drawing before the pixel data is read.
                surface.Flush();
                return ToImage(surface, width, height);
            }
        }

        private static void WriteLines(Cairo.Context cr, double x, double y, IReadOnlyList<string> lines, double step)
        {
            if (lines == null) return;
            foreach (var line in lines)
            {
                // Null or empty lines are skipped without advancing y, so they leave no gap.
                if (string.IsNullOrEmpty(line)) continue;
                cr.MoveTo(x, y);
                cr.ShowText(line);
                y += step;
            }
        }

        /// <summary>Paints an RGBA image (as <see cref="RgbaImage"/> holds it) at the place and scale.</summary>
        private static void Paint(Cairo.Context cr, IImage image, double x, double y, double scale)
        {
            var rgba = image.GetPixelData();
            // Images whose data is missing or shorter than Width·Height·4 bytes are not drawn.
            if (rgba == null || rgba.Length < image.Width * image.Height * 4) return;
            using (var source = new Cairo.ImageSurface(Cairo.Format.Argb32, image.Width, image.Height))
            {
                var stride = source.Stride;
                var data = new byte[stride * image.Height];
                for (int row = 0; row < image.Height; row++)
                {
                    for (int col = 0; col < image.Width; col++)
                    {
                        int s = (row * image.Width + col) * 4;
                        // Surface rows are Stride bytes apart, which can exceed Width·4, so the
                        // destination offset uses the stride.
                        int d = row * stride + col * 4;
                        uint a = rgba[s + 3];
                        // Cairo's Argb32 holds premultiplied alpha in native-endian 32-bit words,
                        // so each colour channel is scaled by alpha: RGBA (200, 100, 0, 128)
                        // becomes 0x80643200.
                        uint argb = (a << 24) | ((uint)(rgba[s] * a / 255) << 16) | ((uint)(rgba[s + 1] * a / 255) << 8) | (uint)(rgba[s + 2] * a / 255);
                        // BitConverter uses the machine's byte order, which matches Cairo's
                        // native-endian layout.
                        var bytes = BitConverter.GetBytes(argb);
                        Buffer.BlockCopy(bytes, 0, data, d, 4);
                    }
                }

                System.Runtime.InteropServices.Marshal.Copy(data, 0, source.DataPtr, data.Length);
                // MarkDirty tells Cairo the pixels were written directly, before the surface is
                // used as a source.
                source.MarkDirty();
                // Save and Restore keep the translation and scale from reaching later drawing.
                cr.Save();
                cr.Translate(x, y);
                cr.Scale(scale, scale);
                cr.SetSourceSurface(source, 0, 0);
                cr.Paint();
                cr.Restore();
            }
        }

        private static RgbaImage ToImage(Cairo.ImageSurface surface, int width, int height)
        {
            int stride = surface.Stride;
            var src = surface.Data;
            var dst = new byte[width * height * 4];
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    // The page was painted opaque white first, and drawing over it keeps alpha at
                    // 255. The premultiplied values therefore equal plain RGBA, so no division is
                    // needed.
                    var argb = BitConverter.ToUInt32(src, row * stride + col * 4);
                    int d = (row * width + col) * 4;
                    dst[d] = (byte)(argb >> 16);
                    dst[d + 1] = (byte)(argb >> 8);
                    dst[d + 2] = (byte)argb;
                    dst[d + 3] = (byte)(argb >> 24);
                }
            }

            return new RgbaImage(width, height, dst);
        }
    }
}
