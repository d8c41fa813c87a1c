using System;

namespace Velbebex.ExtensionMethods
{
    /// <summary>Comparisons of measured values that allow for rounding.</summary>
    public static class DoubleExtensions
    {
        /// <summary>Whether two values differ by no more than <paramref name="relativeTolerance"/> of the larger.</summary>
        public static bool IsCloseTo(this double value, double other, double relativeTolerance = 1e-9)
        {
            if (value.Equals(other))
            {
                return true;
            }

            var scale = Math.Max(Math.Abs(value), Math.Abs(other));
            return Math.Abs(value - other) <= relativeTolerance * scale;
        }
    }
}
