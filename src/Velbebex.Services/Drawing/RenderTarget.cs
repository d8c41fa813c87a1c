using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.Drawing
{
    /// <summary>
    /// Pixel operations on an image of packed 32-bit pixels. The native order of the toolkit
    /// (Cairo on little-endian machines) is BGRA; images are held as RGBA, so both conversions
    /// swap the first and third byte of each pixel.
    /// </summary>
    public sealed class RenderTarget : IRenderTarget
    {
        public RenderTarget(IImage image, ScaleFactor scale)
        {
            Image = image;
            Scale = scale;
        }

        public IImage Image { get; }

        public ScaleFactor Scale { get; }

        public void MixColorsFromNative()
        {
            SwapRedAndBlue();
        }

        public void MixColorsToNative()
        {
            SwapRedAndBlue();
        }

        /// <summary>The image belongs to the caller and is not disposed here.</summary>
        public void Dispose()
        {
        }

        private void SwapRedAndBlue()
        {
            var pixels = Image?.GetPixelData();
            if (pixels == null)
            {
                return;
            }

            for (var i = 0; i + 3 < pixels.Length; i += 4)
            {
                (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);
            }
        }
    }
}
