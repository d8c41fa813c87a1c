/*
 * A mutable integer point. Empty is the origin, so new Point(0, 0) counts as empty. Offset changes
 * the value in place. Calling it on a copy, such as the one Rectangle.Location returns, leaves the
 * source unchanged.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A point with whole-number coordinates, in pixels.</summary>
    public struct Point : IEquatable<Point>
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public static Point Empty => default;

        public bool IsEmpty => X == 0 && Y == 0;

        public void Offset(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        public bool Equals(Point other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Point other && Equals(other);

        /// <summary>
        /// Combines X times 397 with Y by XOR. unchecked lets the multiplication wrap instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode() => unchecked(X * 397 ^ Y);

        public static bool operator ==(Point left, Point right) => left.Equals(right);

        public static bool operator !=(Point left, Point right) => !left.Equals(right);

        public override string ToString() => $"{{X={X},Y={Y}}}";
    }
}
