using System;

namespace Velbebex.Common.Extensions
{
    /// <summary>Limits on comparable values (net48 has no Math.Clamp).</summary>
    public static class ComparableExtensions
    {
        /// <summary>The value, held within [min, max].</summary>
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }

            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
