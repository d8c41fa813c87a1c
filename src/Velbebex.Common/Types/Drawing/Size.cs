/*
 * A mutable integer width and height. It is empty only when both are zero, so (0,5) is not empty.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A width and height in whole pixels.</summary>
    public struct Size : IEquatable<Size>
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public static Size Empty => default;

        public bool IsEmpty => Width == 0 && Height == 0;

        public bool Equals(Size other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Size other && Equals(other);

        public override int GetHashCode() => unchecked(Width * 397 ^ Height);

        public static bool operator ==(Size left, Size right) => left.Equals(right);

        public static bool operator !=(Size left, Size right) => !left.Equals(right);

        /// <summary>
        /// Exact for any size whose values fit a float without rounding, up to 16,777,216.
        /// </summary>
        public static implicit operator SizeF(Size size) => new SizeF(size.Width, size.Height);

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }
}
