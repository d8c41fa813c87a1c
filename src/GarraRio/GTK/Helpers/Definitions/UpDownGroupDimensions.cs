namespace GarraRio.GTK.Helpers.Definitions
{
    /// <summary>
    /// Pixel sizes of the up/down (plus/minus) groups and of the toolbar group boxes built around
    /// them.
    /// </summary>
    public static class UpDownGroupDimensions
    {
        /// <summary>Width of a group box in the toolbars.</summary>
        public const int NormalWidth = 140;

        /// <summary>Height of a group box in the toolbars (two stacked buttons of half this height).</summary>
        public const int NormalHeight = 52;

        /// <summary>Height of the header row of a group box.</summary>
        public const int SmallHeight = 26;

        /// <summary>Width of a plus or minus button.</summary>
        public const int ButtonWidth = PlusMinusButtonDimensions.NormalSize;

        /// <summary>Size of the plus and minus images on the buttons.</summary>
        public const int PlusMinusButtonPanelImageSize = 11;

        /// <summary>Factor applied to the width of the wider plus/minus groups in the options panels.</summary>
        public const double DoubleWidthScaling = 1.0;
    }
}
