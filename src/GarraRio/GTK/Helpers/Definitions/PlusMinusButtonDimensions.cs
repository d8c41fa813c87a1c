namespace GarraRio.GTK.Helpers.Definitions
{
    /// <summary>
    /// Widths of the plus and minus buttons of a PlusMinusGroup, in pixels.
    /// </summary>
    public static class PlusMinusButtonDimensions
    {
        /// <summary>The usual button width (the PlusMinusGroup default).</summary>
        public const int NormalSize = 20;

        public const int LargeSize = 26;
    }
}
