/*
 * A mutable float width and height. It is empty only when both are exactly zero. ToSize rounds
 * each dimension to whole pixels.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A width and height with fractions.</summary>
    public struct SizeF : IEquatable<SizeF>
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public static SizeF Empty => default;

        public bool IsEmpty => Width == 0 && Height == 0;

        /// <summary>The size rounded to whole pixels.</summary>
        public Size ToSize() => new Size((int)Math.Round(Width), (int)Math.Round(Height));

        /// <summary>
        /// Compares with float.Equals, so a NaN dimension matches another NaN.
        /// </summary>
        public bool Equals(SizeF other) => Width.Equals(other.Width) && Height.Equals(other.Height);

        public override bool Equals(object obj) => obj is SizeF other && Equals(other);

        public override int GetHashCode() => unchecked(Width.GetHashCode() * 397 ^ Height.GetHashCode());

        public static bool operator ==(SizeF left, SizeF right) => left.Equals(right);

        public static bool operator !=(SizeF left, SizeF right) => !left.Equals(right);

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }
}
