namespace GarraRio.GTK.Helpers.Definitions
{
    /// <summary>
    /// Pixel sizes of text and of the glyph images drawn beside it.
    /// </summary>
    public static class FontSizes
    {
        /// <summary>Size of description text and of the plus/minus glyphs beside a value (the PlusMinusGroup default).</summary>
        public const int Description = 11;

        public const int Title = 14;
    }
}
