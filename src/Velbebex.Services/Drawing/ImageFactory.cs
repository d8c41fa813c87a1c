using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;

namespace Velbebex.Services.Drawing
{
    /// <summary>
    /// Makes images from the icon art in resources/images (through <see cref="IconsImages"/>). Each
    /// call gives a private copy, so callers may change or dispose it.
    /// </summary>
    public sealed class ImageFactory : IImageFactory
    {
        public IImage FromResourceId(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                return null;
            }

            var icon = IconsImages.Load(resourceId);
            return icon == null ? null : new IconImage(icon.Width, icon.Height, (byte[])icon.GetPixelData().Clone());
        }

        public IImage Create(int width, int height)
        {
            return new IconImage(width, height, new byte[System.Math.Max(0, width * height * 4)]);
        }
    }
}
