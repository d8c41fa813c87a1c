/*
 * Stores four channel bytes and a flag that tells default(Color), the Empty value, apart from
 * every built colour. The int factories clamp each channel to 0..255, while the packed-int factory
 * keeps only the low byte of each field. TryFromCss tries a "#" hex form first, then any text
 * starting with "rgb", then a few names; FromCss turns a failure into Empty. Equality, hashing and
 * ToString all take the empty flag into account.
 */
using System;
using System.Globalization;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// An 8-bit ARGB colour, independent of any toolkit. <see cref="FromCss"/> reads "#RRGGBB",
    /// "#RRGGBBAA", "#RGB", "rgb(r,g,b)", "rgba(r,g,b,a)" and a few names; <see cref="ToCss"/> writes "#RRGGBB"
    /// (or "rgba(...)" when not opaque).
    /// </summary>
    public readonly struct Color : IEquatable<Color>
    {
        /// <summary>
        /// Only the private constructor sets this, and every factory goes through it, so only
        /// default(Color) is empty.
        /// </summary>
        private readonly bool _isSet;

        private Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
            _isSet = true;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        /// <summary>True for the default value, which stands for "no colour".</summary>
        public bool IsEmpty => !_isSet;

        public static Color Empty => default;

        /// <summary>
        /// Alpha 0 with white channels, so it does not equal FromArgb(0, 0, 0, 0).
        /// </summary>
        public static Color Transparent => FromArgb(0, 255, 255, 255);

        public static Color Black => FromArgb(0, 0, 0);

        public static Color White => FromArgb(255, 255, 255);

        public static Color Red => FromArgb(255, 0, 0);

        /// <summary>
        /// Green uses 128, as the CSS name does, not 255.
        /// </summary>
        public static Color Green => FromArgb(0, 128, 0);

        public static Color Blue => FromArgb(0, 0, 255);

        public static Color Yellow => FromArgb(255, 255, 0);

        public static Color Orange => FromArgb(255, 165, 0);

        public static Color Gray => FromArgb(128, 128, 128);

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            // Clamps each argument. For example, FromArgb(300, -5, 10, 20) gives A=255 and R=0.
            return new Color(ToByte(alpha), ToByte(red), ToByte(green), ToByte(blue));
        }

        public static Color FromArgb(int red, int green, int blue)
        {
            return FromArgb(255, red, green, blue);
        }

        /// <summary>A colour from a packed 0xAARRGGBB value.</summary>
        public static Color FromArgb(int argb)
        {
            // Each cast keeps the low 8 bits. For example, 0x7F00FF00 gives A=127, R=0, G=255,
            // B=0.
            return new Color((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public static Color FromArgb(int alpha, Color baseColor)
        {
            return FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B);
        }

        /// <summary>The packed 0xAARRGGBB value.</summary>
        public int ToArgb()
        {
            // Alpha of 128 or more sets the sign bit, so opaque white packs to -1. The value still
            // round-trips through FromArgb(int).
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        /// <summary>Reads a CSS colour; text it cannot read gives <see cref="Empty"/>.</summary>
        public static Color FromCss(string css)
        {
            return TryFromCss(css, out var color) ? color : Empty;
        }

        /// <summary>Reads a CSS colour ("#RRGGBB", "#RRGGBBAA", "#RGB", "rgb()", "rgba()", a basic name).</summary>
        public static bool TryFromCss(string css, out Color color)
        {
            color = Empty;
            if (string.IsNullOrWhiteSpace(css))
            {
                return false;
            }

            var text = css.Trim();
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                var hex = text.Substring(1);
                if (hex.Length == 3)
                {
                    // Expands each digit, so "#abc" becomes "aabbcc".
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }

                if ((hex.Length != 6 && hex.Length != 8)
                    || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var packed))
                {
                    return false;
                }

                // Six digits are read as RRGGBB and made opaque. Eight digits are read as
                // RRGGBBAA, with alpha in the low byte. For example, "#FF000080" gives R=255 and
                // A=128.
                color = hex.Length == 6
                    ? FromArgb((int)(packed >> 16) & 255, (int)(packed >> 8) & 255, (int)packed & 255)
                    : FromArgb((int)packed & 255, (int)(packed >> 24) & 255, (int)(packed >> 16) & 255, (int)(packed >> 8) & 255);
                return true;
            }

            var lower = text.ToLowerInvariant();
            // One prefix check covers both rgb( and rgba(. The number of parts decides whether
            // alpha is read, so "rgb(1,2,3,0.5)" also has an alpha.
            if (lower.StartsWith("rgb", StringComparison.Ordinal))
            {
                var open = lower.IndexOf('(');
                var close = lower.LastIndexOf(')');
                if (open < 0 || close < open)
                {
                    return false;
                }

                var parts = lower.Substring(open + 1, close - open - 1).Split(',');
                if (parts.Length < 3 || parts.Length > 4)
                {
                    return false;
                }

                var channels = new int[3];
                for (var i = 0; i < 3; i++)
                {
                    if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                    {
                        return false;
                    }

                    // Channels are rounded here and clamped later by FromArgb. For example,
                    // "rgb(300, 12.6, -4)" gives 255, 13, 0. A percentage such as "50%" fails to
                    // parse and makes the whole call return false.
                    channels[i] = (int)Math.Round(v);
                }

                var alpha = 255;
                if (parts.Length == 4)
                {
                    if (!double.TryParse(parts[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var a))
                    {
                        return false;
                    }

                    // Alpha of 1 or less is a fraction; a larger value is taken as 0..255. For
                    // example, 0.5 gives Math.Round(127.5), which is 128, and "1" gives 255.
                    alpha = (int)Math.Round((a <= 1 ? a * 255 : a));
                }

                color = FromArgb(alpha, channels[0], channels[1], channels[2]);
                return true;
            }

            // Matched after lowercasing, so "Red" and "GREY" are accepted.
            switch (lower)
            {
                case "transparent": color = Transparent; return true;
                case "black": color = Black; return true;
                case "white": color = White; return true;
                case "red": color = Red; return true;
                case "green": color = Green; return true;
                case "blue": color = Blue; return true;
                case "yellow": color = Yellow; return true;
                case "orange": color = Orange; return true;
                case "gray":
                case "grey": color = Gray; return true;
                default: return false;
            }
        }

        /// <summary>"#RRGGBB" for an opaque colour, otherwise "rgba(r,g,b,a)" with alpha from 0 to 1.</summary>
        public string ToCss()
        {
            // Alpha 128 prints as 128/255 = 0.50196, so "rgba(r,g,b,0.502)". Empty has A=0, so it
            // prints "rgba(0,0,0,0)".
            return A == 255
                ? ToHex()
                : string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.###})", R, G, B, A / 255.0);
        }

        /// <summary>"#RRGGBB", ignoring alpha.</summary>
        public string ToHex()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", R, G, B);
        }

        /// <summary>The HSL lightness, from 0 (black) to 1 (white).</summary>
        public float GetBrightness()
        {
            // For pure red (255,0,0), max is 1 and min is 0, so the result is 0.5.
            var max = Math.Max(R, Math.Max(G, B)) / 255f;
            var min = Math.Min(R, Math.Min(G, B)) / 255f;
            return (max + min) / 2;
        }

        public bool Equals(Color other)
        {
            return _isSet == other._isSet && A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Empty hashes to 0, and so does FromArgb(0,0,0,0); Equals still tells them apart by
            // the flag.
            return _isSet ? ToArgb() : 0;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return IsEmpty ? "Color [Empty]" : $"Color [A={A}, R={R}, G={G}, B={B}]";
        }

        private static byte ToByte(int value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }
    }
}
