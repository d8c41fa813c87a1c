/*
 * Names pixel layouts by bit depth and channel arrangement.
 */
namespace Velbebex.Common.Types.Drawing.Enums
{
    /// <summary>The layout of an image's pixels.</summary>
    public enum PixelFormat
    {
        /// <summary>
        /// Zero, so an unset or default PixelFormat reads as Undefined.
        /// </summary>
        Undefined = 0,
        Format1bppIndexed,
        Format4bppIndexed,
        Format8bppIndexed,
        Format16bppRgb555,
        Format16bppRgb565,
        Format16bppArgb1555,
        Format16bppGrayScale,
        Format24bppRgb,
        Format32bppRgb,
        Format32bppPArgb,
        Format32bppArgb,
    }
}
