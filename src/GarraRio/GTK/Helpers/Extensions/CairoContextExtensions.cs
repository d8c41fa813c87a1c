/*
 * Sets a Cairo context's source color from the shared Color type by converting it with
 * ToCairoColor first.
 */
using Velbebex.Common.Types.Drawing;
using GarraRioViews;

namespace GarraRio.GTK.Helpers.Extensions;

public static class CairoContextExtensions
{
    public static void SetContextSourceColor(this Cairo.Context context,Color color)
    {
        Cairo.Color c=color.ToCairoColor();

        context.SetSourceColor(c);
    }
}
