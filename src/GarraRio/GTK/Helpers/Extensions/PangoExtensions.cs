/*
 * Measures markup text in pixels with a widget's Pango layout and its normal-state font. It also
 * searches for the largest font size, in whole steps, at which a label's text fits within a box.
 * GetLargestFontSize tries sizes from the maximum downward by one, so the first size that fits is
 * the largest one.
 */
using Gtk;
using Velbebex.Common.Types.Drawing;
using GarraRio.GTK.Helpers.Converters;
using GarraRio.GTK.Helpers.Scaling;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Helpers.Extensions;

public static class PangoExtensions
{
    public static Size GetTextSize(this string text, Gtk.Widget widget)
    {
        Pango.Layout layout = widget.CreatePangoLayout(text);
        // If no layout can be created, the result is a default Size.
        if (layout is null)
        {
            return new();
        }

        // The text is parsed as markup, so tags shape the result but are not measured as literal
        // characters.
        layout.SetMarkup(text);
        layout.FontDescription = widget.StyleContext.GetFont(StateFlags.Normal);
        layout.Indent = 0;

        layout.GetPixelSize(out var width, out var height);

        return new Size(width, height);
    }

    public static double GetLargestFontSize(this Gtk.Label label, string text, Size maxSize, double minFontSize, double maxFontSize, GtkVersion activeVersion)
    {
        Pango.Layout layout = label.CreatePangoLayout(text);

        if (layout is null)
        {
            return minFontSize;
        }

        layout.SetMarkup(text);
        layout.Indent = 0;

        // The font is copied so that changing its size below leaves the label's style font
        // untouched.
        Pango.FontDescription curFont=label.StyleContext.GetFont(StateFlags.Normal).Copy();

        // For GTK 3.20 and earlier, both limits are converted from pixels to points and truncated
        // before the search, so the returned size is then in points too.
        if (activeVersion <= new GtkVersion(3, 20))
        {
            minFontSize = (int)GtkConverters.PxToPt(minFontSize);
            maxFontSize = (int)GtkConverters.PxToPt(maxFontSize);
        }

        for (double testFontSize = maxFontSize; testFontSize >= minFontSize; testFontSize--)
        {
            // Pango sizes are in Pango units. For example, 12 × PangoScale (1024) gives 12288.
            curFont.Size = (int)(testFontSize * Pango.Scale.PangoScale);
            layout.FontDescription = curFont;
            layout.GetPixelSize(out var width, out var height);

            if (width <= maxSize.Width && height <= maxSize.Height)
            {
                return testFontSize;
            }
        }

        // When no size fits, the minimum is returned even though the text still exceeds maxSize.
        return minFontSize;
    }
}
