/*
 * A mutable float rectangle stored as corner and size. Right and Bottom are derived and exclusive.
 * Unlike Rectangle, it counts any rectangle without positive width and height as empty, wherever
 * it sits.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A rectangle with fractional coordinates: the top-left corner and the size.</summary>
    public struct RectangleF : IEquatable<RectangleF>
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleF(PointF location, SizeF size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;

        public PointF Location => new PointF(X, Y);

        public SizeF Size => new SizeF(Width, Height);

        public static RectangleF Empty => default;

        /// <summary>
        /// A negative size is empty too. For example, (0,0,-3,5) is empty, while (5,5,1,1) is not.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        /// <summary>True when the point lies inside; the right and bottom edges are outside.</summary>
        public bool Contains(float x, float y) => x >= X && x < Right && y >= Y && y < Bottom;

        public bool Contains(PointF point) => Contains(point.X, point.Y);

        /// <summary>
        /// Uses strict comparisons, so rectangles that only share an edge do not intersect. For
        /// example, (0,0,10,10) and (10,0,5,5) give 10 &lt; 10, which is false.
        /// </summary>
        public bool IntersectsWith(RectangleF other) => other.X < Right && X < other.Right && other.Y < Bottom && Y < other.Bottom;

        /// <summary>
        /// Compares the four fields with float.Equals, so NaN fields can match one another.
        /// </summary>
        public bool Equals(RectangleF other) => X.Equals(other.X) && Y.Equals(other.Y) && Width.Equals(other.Width) && Height.Equals(other.Height);

        public override bool Equals(object obj) => obj is RectangleF other && Equals(other);

        public override int GetHashCode() => unchecked(((X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Width.GetHashCode()) * 397 ^ Height.GetHashCode());

        public static bool operator ==(RectangleF left, RectangleF right) => left.Equals(right);

        public static bool operator !=(RectangleF left, RectangleF right) => !left.Equals(right);

        public override string ToString() => $"{{X={X},Y={Y},Width={Width},Height={Height}}}";
    }
}
