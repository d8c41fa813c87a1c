using System;
using System.Collections.Generic;

namespace Velbebex.Common.Types.Ranges
{
    /// <summary>
    /// An inclusive range from <see cref="Min"/> to <see cref="Max"/>, with an optional smallest step
    /// (<see cref="SmallestAbsolute"/>, e.g. 1 for whole numbers only). The bounds are put in order
    /// when the range is made, so Min is never above Max.
    /// </summary>
    public class Range<T> : IEquatable<Range<T>>
    {
        private static readonly IComparer<T> Comparer = Comparer<T>.Default;

        public Range(T min, T max)
        {
            if (min != null && max != null && Comparer.Compare(min, max) > 0)
            {
                (min, max) = (max, min);
            }

            Min = min;
            Max = max;
        }

        public Range(T min, T max, T smallestAbsolute)
            : this(min, max)
        {
            SmallestAbsolute = smallestAbsolute;
            IsSmallestAbsoluteSet = smallestAbsolute != null;
        }

        /// <summary>The lowest value in the range.</summary>
        public T Min { get; }

        /// <summary>The highest value in the range.</summary>
        public T Max { get; }

        /// <summary>The smallest step a value may take; only meaningful when <see cref="IsSmallestAbsoluteSet"/>.</summary>
        public T SmallestAbsolute { get; }

        /// <summary>True when a smallest step was given.</summary>
        public bool IsSmallestAbsoluteSet { get; }

        /// <summary>True when Min &lt;= value &lt;= Max.</summary>
        public bool Contains(T value)
        {
            return value != null && Comparer.Compare(value, Min) >= 0 && Comparer.Compare(value, Max) <= 0;
        }

        /// <summary>The value limited to the range: below Min gives Min, above Max gives Max.</summary>
        public T Clamp(T value)
        {
            if (value == null)
            {
                return value;
            }

            if (Min != null && Comparer.Compare(value, Min) < 0)
            {
                return Min;
            }

            if (Max != null && Comparer.Compare(value, Max) > 0)
            {
                return Max;
            }

            return value;
        }

        public bool Equals(Range<T> other)
        {
            return other != null
                && EqualityComparer<T>.Default.Equals(Min, other.Min)
                && EqualityComparer<T>.Default.Equals(Max, other.Max)
                && IsSmallestAbsoluteSet == other.IsSmallestAbsoluteSet
                && EqualityComparer<T>.Default.Equals(SmallestAbsolute, other.SmallestAbsolute);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Range<T>);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Min?.GetHashCode() ?? 0) * 397) ^ (Max?.GetHashCode() ?? 0);
            }
        }

        public override string ToString()
        {
            return $"{Min} to {Max}";
        }
    }
}
