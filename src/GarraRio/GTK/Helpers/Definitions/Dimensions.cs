namespace GarraRio.GTK.Helpers.Definitions
{
    /// <summary>
    /// Pixel sizes shared by several views.
    /// </summary>
    public static class Dimensions
    {
        /// <summary>Size of the context-help "info" icon.</summary>
        public const int InfoButtonWidth = 16;

        public const int InfoButtonHeight = 16;

        /// <summary>
        /// Image size of the choice buttons with a label under the picture (a quarter of the
        /// 216x136 art).
        /// </summary>
        public static class ImageButtonSize
        {
            public const int Width = 54;

            public const int Height = 34;
        }

        /// <summary>Smallest size a viewport may be dragged to (the graph's minimum plus its header).</summary>
        public static class MinViewportSize
        {
            public const int Width = 70;

            public const int Height = 42;
        }
    }
}
