/*
 * Maps a thumbnail size setting to a fixed pixel size; all three sizes are close to 16:9, e.g. 240
 * by 135 for Large.
 */
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>Pixel size of a thumbnail for each <see cref="ThumbnailSize"/>.</summary>
    public static class ThumbnailSizeToVelbebexSizeConverter
    {
        public static Size Convert(ThumbnailSize size)
        {
            switch (size)
            {
                case ThumbnailSize.Small: return new Size(120, 68);
                case ThumbnailSize.Large: return new Size(240, 135);
                // Any other value, including an undefined one, gets the middle size.
                default: return new Size(176, 99);
            }
        }
    }
}
