/*
 * Draws a one-pixel rectangle outline into an RgbaImage's byte buffer, with the rectangle given as
 * fractions of the image size.
 */
using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>Small drawing helpers on rendered images.</summary>
    public static class GraphPicture
    {
        /// <summary>Draws the outline of the zoom window (fractions of the image) in <paramref name="rgb"/>.</summary>
        public static void DrawWindow(RgbaImage image, double x0, double y0, double width, double height, uint rgb)
        {
            // Fractions map onto pixel indices 0..size-1, so with Width 101 an x0 of 0.25 gives
            // column 25. Clamp keeps out-of-range fractions on the image edge.
            int left = Clamp((int)Math.Round(x0 * (image.Width - 1)), image.Width);
            int right = Clamp((int)Math.Round((x0 + width) * (image.Width - 1)), image.Width);
            int top = Clamp((int)Math.Round(y0 * (image.Height - 1)), image.Height);
            int bottom = Clamp((int)Math.Round((y0 + height) * (image.Height - 1)), image.Height);
            for (int x = left; x <= right; x++)
            {
                Set(image, x, top, rgb);
                Set(image, x, bottom, rgb);
            }

            for (int y = top; y <= bottom; y++)
            {
                Set(image, left, y, rgb);
                Set(image, right, y, rgb);
            }
        }

        private static int Clamp(int v, int size) => Math.Max(0, Math.Min(size - 1, v));

        private static void Set(RgbaImage image, int x, int y, uint rgb)
        {
            // Pixels is row-major with four bytes per pixel in R, G, B, A order; rgb is 0xRRGGBB
            // and alpha is set opaque.
            int i = (y * image.Width + x) * 4;
            image.Pixels[i] = (byte)(rgb >> 16);
            image.Pixels[i + 1] = (byte)(rgb >> 8);
            image.Pixels[i + 2] = (byte)rgb;
            image.Pixels[i + 3] = 255;
        }
    }
}
