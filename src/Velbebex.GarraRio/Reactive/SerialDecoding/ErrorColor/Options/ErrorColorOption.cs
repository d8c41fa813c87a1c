namespace Velbebex.GarraRio.Reactive.SerialDecoding.ErrorColor.Options
{
    /// <summary>
    /// The colour of packets with the error flag: the theme key the decoded table's error rows
    /// use, and the colour the graph draws error packets in.
    /// </summary>
    public static class ErrorColorOption
    {
        public const string ThemeKey = "SerialDecodingTableCellErrorForegroundColor";

        public const double Red = 0.87;
        public const double Green = 0.20;
        public const double Blue = 0.20;
    }
}
