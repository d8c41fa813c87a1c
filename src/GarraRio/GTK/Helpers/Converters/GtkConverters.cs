using System;
using GarraRio.GTK.Helpers.Scaling;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;

namespace GarraRio.GTK.Helpers.Converters
{
    /// <summary>Conversions between the program's values and GTK's.</summary>
    public static class GtkConverters
    {
        public static Gdk.RGBA ConvertColor(Color color) =>
            new Gdk.RGBA { Red = color.R / 255.0, Green = color.G / 255.0, Blue = color.B / 255.0, Alpha = color.A / 255.0 };

        public static Color ConvertColor(Gdk.RGBA color) =>
            Color.FromArgb(ToByte(color.Alpha), ToByte(color.Red), ToByte(color.Green), ToByte(color.Blue));

        /// <summary>Pixels to points at the screen's resolution (12 px are 9 pt at 96 dpi).</summary>
        public static double PxToPt(double pixels) => pixels * 72.0 / DisplayScaling.Dpi;

        /// <summary>
        /// Converter for Localize: the first argument, an engineering number, as literal text
        /// ("{}4.7 kV"); no number gives the empty text.
        /// </summary>
        public static string EngineeringNumberConverter(object[] values)
        {
            var value = values != null && values.Length > 0 ? values[0] : null;
            switch (value)
            {
                case EngineeringNumber number:
                    return number.ToResourceString() ?? "CommonTerms.Empty";
                case null:
                    return "CommonTerms.Empty";
                default:
                    return EngineeringNumberExtension.LiteralMarker + value;
            }
        }

        private static int ToByte(double channel) => (int)Math.Round(Math.Max(0.0, Math.Min(1.0, channel)) * 255.0);
    }
}
