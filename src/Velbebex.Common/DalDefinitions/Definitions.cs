namespace Velbebex.Common.DalDefinitions
{
    /// <summary>Device settings named as the driver names them.</summary>
    public static class Definitions
    {
        /// <summary>The vertical resolution of a capture; the value is the number of bits.</summary>
        public enum Resolution
        {
            Bits8 = 8,
            Bits10 = 10,
            Bits12 = 12,
            Bits14 = 14,
            Bits15 = 15,
            Bits16 = 16
        }

        /// <summary>
        /// The text of a resolution for the Localize binding: literal text (the "{}" form), e.g.
        /// "{}12 bits".
        /// </summary>
        public static string ToResourceString(Resolution resolution) => "{}" + (int)resolution + " bits";
    }
}
