using System;

namespace Velbebex.Helpers.Extensions
{
    /// <summary>
    /// Shortening text to fit a space by cutting characters at one place and marking the cut with
    /// an ellipsis ("…").
    /// </summary>
    public static class Ellipsis
    {
        /// <summary>The ellipsis character.</summary>
        public const string Marker = "…";

        /// <summary>Where the text is cut.</summary>
        public enum EllipsisPosition
        {
            /// <summary>"…def": the start is cut.</summary>
            Start,

            /// <summary>"ab…ef": the middle is cut.</summary>
            Middle,

            /// <summary>"abc…": the end is cut.</summary>
            End
        }

        /// <summary>
        /// The text with <paramref name="count"/> more characters cut at <paramref name="position"/>
        /// and one ellipsis marking the cut ("abcdef", End, 1 gives "abcde…", and again "abcd…").
        /// Text with nothing left to cut gives the ellipsis alone.
        /// </summary>
        public static string RemoveCharsFromString(this string text, EllipsisPosition position, int count)
        {
            if (string.IsNullOrEmpty(text) || count <= 0)
            {
                return text;
            }

            switch (position)
            {
                case EllipsisPosition.Start:
                {
                    var rest = text.StartsWith(Marker, StringComparison.Ordinal) ? text.Substring(Marker.Length) : text;
                    return Marker + rest.Substring(Math.Min(count, rest.Length));
                }
                case EllipsisPosition.End:
                {
                    var rest = text.EndsWith(Marker, StringComparison.Ordinal) ? text.Substring(0, text.Length - Marker.Length) : text;
                    return rest.Substring(0, rest.Length - Math.Min(count, rest.Length)) + Marker;
                }
                default:
                {
                    var at = text.IndexOf(Marker, StringComparison.Ordinal);
                    string left, right;
                    if (at >= 0)
                    {
                        left = text.Substring(0, at);
                        right = text.Substring(at + Marker.Length);
                    }
                    else
                    {
                        left = text.Substring(0, (text.Length + 1) / 2);
                        right = text.Substring(left.Length);
                    }

                    // Cut from the longer side, so the marker stays in the middle.
                    for (var i = 0; i < count && left.Length + right.Length > 0; i++)
                    {
                        if (left.Length >= right.Length)
                        {
                            left = left.Substring(0, left.Length - 1);
                        }
                        else
                        {
                            right = right.Substring(1);
                        }
                    }

                    return left + Marker + right;
                }
            }
        }

        /// <summary>
        /// The text, cut one character at a time at <paramref name="position"/> until
        /// <paramref name="measureWidth"/> and <paramref name="measureHeight"/> give no more than
        /// <paramref name="maxWidth"/> and <paramref name="maxHeight"/> (or nothing is left to cut).
        /// </summary>
        public static string GenericFitString(this string text, int maxWidth, Func<string, float> measureWidth, int maxHeight,
            Func<string, float> measureHeight, EllipsisPosition position)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = text;
            while (measureWidth(result) > maxWidth || measureHeight(result) > maxHeight)
            {
                var shorter = result.RemoveCharsFromString(position, 1);
                if (shorter == result)
                {
                    break;
                }

                result = shorter;
            }

            return result;
        }
    }
}
