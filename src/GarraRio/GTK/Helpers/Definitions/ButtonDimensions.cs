namespace GarraRio.GTK.Helpers.Definitions
{
    /// <summary>
    /// Pixel sizes of the buttons along the bottom of the light boxes (dialogs).
    /// </summary>
    public static class ButtonDimensions
    {
        public const int LightBoxButtonWidth = 120;

        public const int LightBoxButtonHeight = 40;

        public const int SmallLightBoxButtonWidth = 90;

        public const int SmallLightBoxButtonHeight = 32;
    }
}
