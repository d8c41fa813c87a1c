/*
 * A mutable float point. Equality uses float.Equals, so two NaN coordinates compare equal, and
 * both == and != go through it. IsEmpty uses ==, so -0 counts as zero.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A point with fractional coordinates.</summary>
    public struct PointF : IEquatable<PointF>
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public static PointF Empty => default;

        public bool IsEmpty => X == 0 && Y == 0;

        public bool Equals(PointF other) => X.Equals(other.X) && Y.Equals(other.Y);

        public override bool Equals(object obj) => obj is PointF other && Equals(other);

        public override int GetHashCode() => unchecked(X.GetHashCode() * 397 ^ Y.GetHashCode());

        public static bool operator ==(PointF left, PointF right) => left.Equals(right);

        public static bool operator !=(PointF left, PointF right) => !left.Equals(right);

        /// <summary>
        /// Converting from int is exact only up to 16,777,216 in magnitude; larger coordinates
        /// round to the nearest float.
        /// </summary>
        public static implicit operator PointF(Point point) => new PointF(point.X, point.Y);

        public override string ToString() => $"{{X={X},Y={Y}}}";
    }
}
