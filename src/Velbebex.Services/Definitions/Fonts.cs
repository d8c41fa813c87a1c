namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// The font sizes of the program's text styles, in points (the CSS rules take one off each and
    /// convert to pixels on GTK before 3.20).
    /// </summary>
    public static class Fonts
    {
        public const double Large = 14;
        public const double Medium = 12;
        public const double Small = 11;
        public const double ExtraSmall = 9;
        public const double Calculator = 16;
        public const double MeasurementsLarge = 28;
        public const double MeasurementsLargeMinSize = 18;
        public const double AutoCompleteListBox = 11;
    }
}
