namespace Velbebex.Services.Converters
{
    /// <summary>Rescales a length from one scale to another, e.g. a 0..1 ratio to pixels and back.</summary>
    public static class ViewportSizeConverter
    {
        /// <summary>
        /// <paramref name="value"/> measured on a scale of <paramref name="fromScale"/>, expressed on
        /// a scale of <paramref name="toScale"/>: Map(1, 800, 0.25) = 200; Map(800, 1, 200) = 0.25.
        /// </summary>
        public static double Map(double fromScale, double toScale, double value)
        {
            return fromScale == 0 ? 0 : value * toScale / fromScale;
        }
    }
}
