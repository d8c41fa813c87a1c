using System;
using System.Runtime.InteropServices;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// An icon's pixels as tightly packed 8-bit RGBA rows.
    /// </summary>
    public sealed class IconImage : IImage
    {
        private readonly byte[] pixels;

        public IconImage(int width, int height, byte[] rgbaPixels)
        {
            Width = width;
            Height = height;
            pixels = rgbaPixels ?? throw new ArgumentNullException(nameof(rgbaPixels));
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The RGBA bytes, four a pixel, row after row without padding.
        /// </summary>
        public byte[] GetPixelData()
        {
            return pixels;
        }

        /// <summary>
        /// Copies up to <paramref name="byteCount"/> bytes of the RGBA data to <paramref name="destination"/>.
        /// </summary>
        public void CopyPixelData(IntPtr destination, int byteCount)
        {
            Marshal.Copy(pixels, 0, destination, Math.Min(byteCount, pixels.Length));
        }

        /// <summary>
        /// Nothing to release: the pixels are managed memory, shared by the icon cache.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// A copy whose colour is <paramref name="red"/>, <paramref name="green"/>, <paramref name="blue"/>
        /// wherever this image is not transparent; the alpha of each pixel is kept.
        /// </summary>
        public IconImage Tinted(byte red, byte green, byte blue)
        {
            var copy = (byte[])pixels.Clone();
            for (int i = 0; i + 3 < copy.Length; i += 4)
            {
                if (copy[i + 3] == 0)
                {
                    continue;
                }

                copy[i] = red;
                copy[i + 1] = green;
                copy[i + 2] = blue;
            }

            return new IconImage(Width, Height, copy);
        }

        /// <summary>
        /// Reads a pixbuf (RGB or RGBA, any row stride) into packed RGBA.
        /// </summary>
        public static IconImage FromPixbuf(Gdk.Pixbuf pixbuf)
        {
            int width = pixbuf.Width;
            int height = pixbuf.Height;
            int channels = pixbuf.NChannels;
            int stride = pixbuf.Rowstride;
            var source = new byte[stride * (height - 1) + width * channels];
            Marshal.Copy(pixbuf.Pixels, source, 0, source.Length);
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int s = y * stride + x * channels;
                    int d = (y * width + x) * 4;
                    rgba[d] = source[s];
                    rgba[d + 1] = source[s + 1];
                    rgba[d + 2] = source[s + 2];
                    rgba[d + 3] = pixbuf.HasAlpha ? source[s + 3] : (byte)255;
                }
            }

            return new IconImage(width, height, rgba);
        }
    }
}
