using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Reads typed text as an <see cref="EngineeringNumber"/> ("4.7k" is 4700, "1 ms" is 0.001 s).
    /// </summary>
    public static class EngineeringParser
    {
        /// <summary>
        /// Parses <paramref name="text"/> in <paramref name="unit"/>; a bare number takes that unit.
        /// Returns false and a null result for text that is not a number with an optional SI prefix
        /// and the unit.
        /// </summary>
        public static bool TryParseString(string text, string unit, out EngineeringNumber result)
        {
            return EngineeringNumber.TryParse(text, unit, out result);
        }
    }
}
