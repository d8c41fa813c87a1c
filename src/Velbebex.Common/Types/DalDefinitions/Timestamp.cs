/*
 * Holds a time in seconds together with a validity flag. NaN or infinity gives an invalid value,
 * and so does default, which is Invalid with Seconds 0. ConvertToString scales the value to an SI
 * prefix chosen from its base-1000 order of magnitude.
 */
using System;
using System.Globalization;

namespace Velbebex.Common.Types.DalDefinitions
{
    /// <summary>A trigger time in seconds, or no time (<see cref="Valid"/> false).</summary>
    public readonly struct Timestamp : IEquatable<Timestamp>
    {
        public Timestamp(double seconds)
        {
            Seconds = seconds;
            // For example, new Timestamp(double.NaN) keeps Seconds as NaN but has Valid false.
            Valid = !double.IsNaN(seconds) && !double.IsInfinity(seconds);
        }

        public static Timestamp Invalid => default;

        public double Seconds { get; }

        public bool Valid { get; }

        /// <summary>The time with an SI prefix, e.g. "+1.25 ms".</summary>
        public string ConvertToString()
        {
            if (!Valid) return string.Empty;
            double abs = Math.Abs(Seconds);
            string[] prefixes = { "p", "n", "µ", "m", "" };
            // Picks the prefix group from the base-1000 exponent, clamped to 0..4. For 0.00125:
            // log10 is -2.903, divided by 3 is -0.968, floor is -1, plus 4 gives 3, so "m" and
            // scaled 1.25 give "+1.25 ms". For 1500 the group is 5, clamped to 4, giving "+1500
            // s". The 1e-9 keeps exact powers such as 0.001 from dropping a group.
            int group = abs == 0 ? 4 : Math.Max(0, Math.Min(4, (int)Math.Floor(Math.Log10(abs) / 3 + 1e-9) + 4));
            double scaled = Seconds / Math.Pow(1000, group - 4);
            return (Seconds >= 0 ? "+" : "") + scaled.ToString("0.###", CultureInfo.InvariantCulture) + " " + prefixes[group] + "s";
        }

        /// <summary>
        /// A NaN-built timestamp does not equal Invalid, because their Seconds differ (NaN and 0).
        /// Two NaN-built timestamps are equal, because double.Equals treats NaN as equal to NaN.
        /// </summary>
        public bool Equals(Timestamp other) => Valid == other.Valid && Seconds.Equals(other.Seconds);

        public override bool Equals(object obj) => obj is Timestamp t && Equals(t);

        public override int GetHashCode() => Seconds.GetHashCode() ^ Valid.GetHashCode();

        public override string ToString() => ConvertToString();
    }
}
