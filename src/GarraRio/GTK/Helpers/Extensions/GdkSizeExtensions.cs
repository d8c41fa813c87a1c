/*
 * Copies a Gdk.Size's width and height, unchanged and unscaled, into the drawing library's Size
 * type.
 */
using Velbebex.Common.Types.Drawing;

namespace GarraRio.GTK.Helpers.Extensions;

public static class GdkSizeExtensions
{
    public static Size ToVelbebexSize(this Gdk.Size original)
    {
        return new Size(original.Width, original.Height);
    }
}
