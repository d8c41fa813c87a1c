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

        /// <summary>
        /// "{}1 GS/s": the value to <paramref name="significantFigures"/> significant figures, for
        /// a quantity that is only approximate (e.g. a sample rate); null for a null value.
        /// </summary>
        public static string ToApproximateResourceString(this EngineeringNumber value, int significantFigures = 3)
        {
            return value == null ? null : LiteralMarker + EngineeringNumber.FormatSignificantFigures(value.Value, value.Unit, significantFigures);
        }

        /// <summary>"{}ms": the SI prefix and unit of a value, as the heading of its group (e.g. of times per division).</summary>
        public static string GetUnitResourceString(this EngineeringNumber value)
        {
            return value == null ? null : LiteralMarker + value.Prefix + value.Unit;
        }

        /// <summary>The value without prefix or unit, e.g. "200" for 200 µs, with the given decimal places.</summary>
        public static string GetValueString(this EngineeringNumber value, int decimalPlaces)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var mantissa = System.Math.Round(value.Mantissa, System.Math.Max(0, decimalPlaces));
            return mantissa.ToString("F" + System.Math.Max(0, decimalPlaces), System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Where the first value of a 1-2-5 sequence sits in its cycle: 0 for a 1 (1, 10, 100),
        /// 1 for a 2, 2 for a 5; 0 for an empty list. Lets a three-column grid line up 1, 2 and 5.
        /// </summary>
        public static int Return125Index(this System.Collections.Generic.IList<EngineeringNumber> values)
        {
            if (values == null || values.Count == 0 || values[0] == null || values[0].Value <= 0)
            {
                return 0;
            }

            var leading = values[0].Value / System.Math.Pow(10, System.Math.Floor(System.Math.Log10(values[0].Value) + 1e-6));
            return leading < 1.5 ? 0 : leading < 3.5 ? 1 : 2;
        }
    }
}
