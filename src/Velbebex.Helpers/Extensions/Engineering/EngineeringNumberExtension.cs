using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace Velbebex.Helpers.Extensions.Engineering
{
    /// <summary>
    /// Turns engineering numbers and ranges into resource strings for the localizer. The result is
    /// the literal form "{}text" (e.g. "{}4.7 kV"), which the localizer shows as the text; a null
    /// value gives null, so callers can write <c>x.ToResourceString() ?? "CommonTerms.Empty"</c>.
    /// </summary>
    public static class EngineeringNumberExtension
    {
        /// <summary>Marks a resource string as literal text.</summary>
        public const string LiteralMarker = "{}";

        /// <summary>
        /// "{}4.7 kV" with the given significant figures; trailing zeros are kept only when asked
        /// ("{}4.70 kV"). The value is first rounded to <paramref name="roundSize"/>.
        /// </summary>
        public static string ToResourceString(this EngineeringNumber value, int significantFigures = 3,
            bool keepTrailingZeros = false, EngineeringNumber.RoundSize roundSize = EngineeringNumber.RoundSize.None)
        {
            if (value == null)
            {
                return null;
            }

            return LiteralMarker + ToDisplayString(value, significantFigures, keepTrailingZeros, roundSize);
        }

        /// <summary>
        /// "{}±5 V" for a range symmetric about zero when <paramref name="plusMinus"/> is set,
        /// otherwise "{}-1 V to 5 V".
        /// </summary>
        public static string ToResourceString(this Range<EngineeringNumber> range, int significantFigures = 3,
            bool plusMinus = true, EngineeringNumber.RoundSize roundSize = EngineeringNumber.RoundSize.None)
        {
            if (range?.Min == null || range.Max == null)
            {
                return null;
            }

            var min = EngineeringNumber.Round(range.Min.Value, roundSize);
            var max = EngineeringNumber.Round(range.Max.Value, roundSize);
            if (plusMinus && max > 0 && min == -max)
            {
                return LiteralMarker + "±" + EngineeringNumber.FormatSignificantFigures(max, range.Max.Unit, significantFigures);
            }

            return LiteralMarker + EngineeringNumber.FormatSignificantFigures(min, range.Min.Unit, significantFigures)
                + " to " + EngineeringNumber.FormatSignificantFigures(max, range.Max.Unit, significantFigures);
        }

        /// <summary>The plain text of a value, e.g. "4.7 kV", without the literal marker.</summary>
        public static string ToDisplayString(this EngineeringNumber value, int significantFigures = 3,
            bool keepTrailingZeros = false, EngineeringNumber.RoundSize roundSize = EngineeringNumber.RoundSize.None)
        {
            if (value == null)
            {
                return null;
            }

            return EngineeringNumber.FormatSignificantFigures(EngineeringNumber.Round(value.Value, roundSize), value.Unit,
                significantFigures, keepTrailingZeros);
        }
    }
}
