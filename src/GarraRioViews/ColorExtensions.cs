/*
 * Converts the shared Color type to a CSS rgba() string and to a Cairo color. Each byte is divided
 * by 255 to fit the 0..1 range, so 51 becomes 0.2. The CSS form keeps red, green and blue as bytes
 * and scales only alpha.
 */
using System.Globalization;
using Gdk;
using GLib;
using Velbebex.Common.Types.Drawing.Enums;
using Velbebex.Common.Types.Drawing;

using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRioViews;

internal static class ColorExtensions
{
    public static string ToCssString(this Color color)
    {
        // Invariant culture keeps a dot as the decimal separator, as CSS expects.
        return $"rgba({color.R}, {color.G}, {color.B}, {(color.A/255.0).ToString(CultureInfo.InvariantCulture)})";
    }
    
    private static double ByteToGtk(byte colorByte)
    {
        return colorByte/255.0d;
    }

    public static Cairo.Color ToCairoColor(this Color color)
    {
        return new Cairo.Color(ByteToGtk(color.R), ByteToGtk(color.G), ByteToGtk(color.B), ByteToGtk(color.A));
    }
}
