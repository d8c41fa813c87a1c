using System;

namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// A bitmap held as packed 32-bit pixels, four bytes a pixel, row after row without padding.
    /// </summary>
    public interface IImage : IDisposable
    {
        int Width { get; }

        int Height { get; }

        /// <summary>The pixel bytes (Width * Height * 4); changes to the array change the image.</summary>
        byte[] GetPixelData();

        /// <summary>Copies up to <paramref name="byteCount"/> bytes of the pixel data to <paramref name="destination"/>.</summary>
        void CopyPixelData(IntPtr destination, int byteCount);
    }
}
