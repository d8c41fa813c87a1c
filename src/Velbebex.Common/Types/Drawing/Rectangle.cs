/*
 * A mutable integer rectangle stored as corner and size. Right and Bottom are derived on each read
 * and are exclusive edges. Location and Size return new copies.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A rectangle in whole pixels: the top-left corner and the size.</summary>
    public struct Rectangle : IEquatable<Rectangle>
    {
        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Left => X;

        public int Top => Y;

        /// <summary>
        /// For X=10 and Width=5, Right is 15, and Contains treats x=15 as outside.
        /// </summary>
        public int Right => X + Width;

        public int Bottom => Y + Height;

        public Point Location => new Point(X, Y);

        public Size Size => new Size(Width, Height);

        public static Rectangle Empty => default;

        /// <summary>
        /// True only when all four fields are zero. A zero-size rectangle at (5,5) is not empty
        /// here, although its RectangleF conversion is.
        /// </summary>
        public bool IsEmpty => X == 0 && Y == 0 && Width == 0 && Height == 0;

        /// <summary>True when the point lies inside; the right and bottom edges are outside.</summary>
        public bool Contains(int x, int y) => x >= X && x < Right && y >= Y && y < Bottom;

        public bool Contains(Point point) => Contains(point.X, point.Y);

        public bool Equals(Rectangle other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Rectangle other && Equals(other);

        public override int GetHashCode() => unchecked(((X * 397 ^ Y) * 397 ^ Width) * 397 ^ Height);

        public static bool operator ==(Rectangle left, Rectangle right) => left.Equals(right);

        public static bool operator !=(Rectangle left, Rectangle right) => !left.Equals(right);

        /// <summary>
        /// The conversion keeps all four values, but RectangleF judges emptiness by size alone, so
        /// IsEmpty can change across it.
        /// </summary>
        public static implicit operator RectangleF(Rectangle r) => new RectangleF(r.X, r.Y, r.Width, r.Height);

        public override string ToString() => $"{{X={X},Y={Y},Width={Width},Height={Height}}}";
    }
}
