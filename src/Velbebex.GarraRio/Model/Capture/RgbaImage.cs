using System;
using System.Runtime.InteropServices;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>A rendered picture: Width × Height pixels, 4 bytes each in R, G, B, A order.</summary>
    public sealed class RgbaImage : IImage
    {
        public RgbaImage(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Pixels { get; }

        public byte[] GetPixelData() => Pixels;

        public void CopyPixelData(IntPtr destination, int byteCount)
        {
            Marshal.Copy(Pixels, 0, destination, Math.Min(byteCount, Pixels.Length));
        }

        public void Dispose()
        {
        }

        /// <summary>The pixel at (x, y) as 0xRRGGBB.</summary>
        public uint RgbAt(int x, int y)
        {
            int i = (y * Width + x) * 4;
            return (uint)(Pixels[i] << 16 | Pixels[i + 1] << 8 | Pixels[i + 2]);
        }
    }
}
