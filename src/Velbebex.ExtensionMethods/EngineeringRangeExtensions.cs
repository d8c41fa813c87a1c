using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace Velbebex.ExtensionMethods
{
    /// <summary>
    /// Small helpers on ranges of engineering numbers.
    /// </summary>
    public static class EngineeringRangeExtensions
    {
        /// <summary>The value limited to the range, in the range's unit.</summary>
        public static EngineeringNumber ClampValue(this Range<EngineeringNumber> range, double value)
        {
            if (range == null) return new EngineeringNumber(value);
            var v = value < range.Min.Value ? range.Min.Value : value > range.Max.Value ? range.Max.Value : value;
            return new EngineeringNumber(v, range.Min.Unit);
        }

        /// <summary>The distance from Min to Max.</summary>
        public static double Span(this Range<EngineeringNumber> range) => range == null ? 0 : range.Max.Value - range.Min.Value;
    }
}
