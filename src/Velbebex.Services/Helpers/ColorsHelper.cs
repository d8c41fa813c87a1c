/*
 * Turns two fixed tables of packed integers into colour sequences for the colour choosers. Both
 * public methods share one lazy converter, so the colours come out in table order.
 */
using System.Collections.Generic;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.Helpers
{
    /// <summary>The colours the colour choosers offer: a palette of 40 and the 8 channel colours.</summary>
    public static class ColorsHelper
    {
        /// <summary>
        /// Each entry packs three bytes as 0xRRGGBB, and the choosers receive the colours in the
        /// order written here.
        /// </summary>
        private static readonly int[] Palette =
        {
            0x000000, 0x404040, 0x606060, 0x808080, 0x9f9f9f, 0xbfbfbf, 0xd9d9d9, 0xefefef, 0xf7f7f7, 0xffffff,
            0x800000, 0xc00000, 0xff0000, 0xff6600, 0xff9900, 0xffcc00, 0xffff00, 0xccff33, 0x99cc00, 0x669900,
            0x006600, 0x00b050, 0x00ff99, 0x00ffff, 0x33ccff, 0x0099ff, 0x0066cc, 0x0033cc, 0x002060, 0x000080,
            0x330066, 0x7030a0, 0x9933ff, 0xcc66ff, 0xff66ff, 0xff3399, 0xcc0066, 0x993366, 0x996633, 0xc0a060
        };

        private static readonly int[] Channels =
        {
            0x3f7fff, 0xff3f3f, 0x3fbf3f, 0xffbf00, 0x9f3fff, 0x9f9f9f, 0x3fdfdf, 0xff5fbf
        };

        public static IEnumerable<Color> CreateColorButtons() => ToColors(Palette);

        public static IEnumerable<Color> CreateChannelColorButtons() => ToColors(Channels);

        /// <summary>
        /// This is an iterator, so nothing is converted until the result is enumerated, and each
        /// enumeration walks the array again.
        /// </summary>
        private static IEnumerable<Color> ToColors(int[] rgbs)
        {
            foreach (var rgb in rgbs)
            {
                // Each channel is shifted down and masked to one byte. For example, 0x123456 gives
                // 0x12 (18), 0x34 (52) and 0x56 (86); any bits above the low 24 are dropped by the
                // masks.
                yield return Color.FromArgb((rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
            }
        }
    }
}
