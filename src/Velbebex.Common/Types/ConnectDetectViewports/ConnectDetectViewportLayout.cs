namespace Velbebex.Common.Types.ConnectDetectViewports
{
    /// <summary>Sizes of the connect-detect utility viewport.</summary>
    public static class ConnectDetectViewportLayout
    {
        /// <summary>Height in pixels the channel lights need.</summary>
        public const int IndicatorRowHeight = 75;
    }
}
