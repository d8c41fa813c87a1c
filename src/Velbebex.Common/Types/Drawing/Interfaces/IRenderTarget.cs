using System;

namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>Drawing operations on an image's pixels.</summary>
    public interface IRenderTarget : IDisposable
    {
        /// <summary>The image drawn on.</summary>
        IImage Image { get; }

        /// <summary>Reorders the pixels from the toolkit's native byte order (BGRA) to RGBA.</summary>
        void MixColorsFromNative();

        /// <summary>Reorders the pixels from RGBA to the toolkit's native byte order (BGRA).</summary>
        void MixColorsToNative();
    }
}
