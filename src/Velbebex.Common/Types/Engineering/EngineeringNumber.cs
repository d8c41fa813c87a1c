using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Velbebex.Common.Types.Engineering
{
    /// <summary>
    /// An immutable value with a unit, parsed from and formatted with SI prefixes:
    /// "4.7k" is 4700, "1 ms" is 0.001 s. Two numbers are equal when value and unit are equal.
    /// </summary>
    public class EngineeringNumber : IEngineeringNumber, IEquatable<EngineeringNumber>, IComparable<EngineeringNumber>, IComparable
    {
        /// <summary>
        /// The step a value is rounded to before it is formatted; each member is the power of ten
        /// of its step (Milli rounds to 0.001).
        /// </summary>
        public enum RoundSize
        {
            None = int.MinValue,
            Femto = -15,
            Pico = -12,
            Nano = -9,
            Micro = -6,
            Milli = -3,
            Unit = 0,
            Kilo = 3,
            Mega = 6,
            Giga = 9,
        }

        /// <summary>Text shown for a value that is not a finite number.</summary>
        public const string NoValueText = "---";

        private const int MinMagnitude = -24;
        private const int MaxMagnitude = 24;

        private static readonly string[] PrefixSymbols =
            { "y", "z", "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };

        private static readonly Regex NumberPattern = new Regex(
            @"^\s*(?<number>[+-]?(?:\d+(?:[.,]\d*)?|[.,]\d+)(?:[eE][+-]?\d+)?)\s*(?<rest>.*?)\s*$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public EngineeringNumber(float value, string unit = "")
        {
            Value = value;
            Unit = unit ?? string.Empty;
        }

        public EngineeringNumber(double value, string unit = "")
            : this((float)value, unit)
        {
        }

        /// <inheritdoc />
        public float Value { get; }

        /// <inheritdoc />
        public string Unit { get; }

        /// <inheritdoc />
        public int EngineeringMagnitude => MagnitudeOf(Value);

        /// <inheritdoc />
        public string Prefix => PrefixFor(EngineeringMagnitude);

        /// <summary>The value divided by the power of its SI prefix (4.7 for 4700).</summary>
        public double Mantissa => Value / Math.Pow(10, EngineeringMagnitude);

        /// <summary>True when the value is a finite number.</summary>
        public bool IsValid => !float.IsNaN(Value) && !float.IsInfinity(Value);

        /// <summary>
        /// The power of ten (a multiple of 3, from -24 to 24) of the SI prefix that shows
        /// <paramref name="value"/> with one to three digits before the point; 0 for zero.
        /// </summary>
        public static int MagnitudeOf(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }

            // The tolerance keeps a power of ten held as a float (1e-6f is 9.99999997e-7) in its
            // own decade, so that it shows as "1 µ" and not "1000 n".
            var magnitude = (int)Math.Floor(Math.Floor(Math.Log10(Math.Abs(value)) + 1e-6) / 3) * 3;
            return Math.Max(MinMagnitude, Math.Min(MaxMagnitude, magnitude));
        }

        /// <summary>The SI prefix symbol of a power of ten that is a multiple of 3.</summary>
        public static string PrefixFor(int magnitude)
        {
            var index = (magnitude - MinMagnitude) / 3;
            return index >= 0 && index < PrefixSymbols.Length && magnitude % 3 == 0 ? PrefixSymbols[index] : string.Empty;
        }

        /// <summary>
        /// Reads a number with an optional SI prefix and unit: "4.7k", "4.7 kV", "1 ms", "-2.5e-3",
        /// "10u" (micro). A unit, when typed, must be <paramref name="unit"/>; the result has
        /// <paramref name="unit"/>. Both '.' and ',' are taken as the decimal point.
        /// </summary>
        public static bool TryParse(string text, string unit, out EngineeringNumber result)
        {
            result = null;
            unit ??= string.Empty;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            var match = NumberPattern.Match(text);
            if (!match.Success)
            {
                return false;
            }

            var numberText = match.Groups["number"].Value.Replace(',', '.');
            if (!double.TryParse(numberText, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return false;
            }

            var rest = match.Groups["rest"].Value;
            if (!TryGetMagnitude(rest, unit, out var magnitude))
            {
                return false;
            }

            var value = number * Math.Pow(10, magnitude);
            if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) > float.MaxValue)
            {
                return false;
            }

            result = new EngineeringNumber((float)value, unit);
            return true;
        }

        /// <summary>Reads text as <see cref="TryParse"/> does, or throws FormatException.</summary>
        public static EngineeringNumber Parse(string text, string unit = "")
        {
            if (!TryParse(text, unit, out var result))
            {
                throw new FormatException($"'{text}' is not a number in {unit}.");
            }

            return result;
        }

        /// <summary>
        /// Reads the text after the number: nothing, the unit, or a prefix with or without the unit.
        /// The exact unit wins over a prefix ("5 m" in metres is 5 m, "5 mm" is 0.005 m).
        /// </summary>
        private static bool TryGetMagnitude(string rest, string unit, out int magnitude)
        {
            magnitude = 0;
            if (rest.Length == 0 || (unit.Length > 0 && string.Equals(rest, unit, StringComparison.Ordinal)))
            {
                return true;
            }

            if (TryGetPrefixMagnitude(rest[0], out magnitude))
            {
                var restUnit = rest.Substring(1).TrimStart();
                if (restUnit.Length == 0 || string.Equals(restUnit, unit, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            magnitude = 0;
            return unit.Length > 0 && string.Equals(rest, unit, StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryGetPrefixMagnitude(char prefix, out int magnitude)
        {
            switch (prefix)
            {
                case 'u':
                case 'µ':
                case 'μ':
                    magnitude = -6;
                    return true;
                case 'K':
                    magnitude = 3;
                    return true;
            }

            for (var i = 0; i < PrefixSymbols.Length; i++)
            {
                if (PrefixSymbols[i].Length == 1 && PrefixSymbols[i][0] == prefix)
                {
                    magnitude = MinMagnitude + 3 * i;
                    return true;
                }
            }

            magnitude = 0;
            return false;
        }

        /// <summary>
        /// Formats with the given number of significant figures and an SI prefix, e.g. 4712 with
        /// 2 figures is "4.7 kV". Trailing zeros are dropped unless <paramref name="keepTrailingZeros"/>
        /// ("4.70 kV" with 3 figures). A value that is not finite is "---".
        /// </summary>
        public static string FormatSignificantFigures(double value, string unit, int significantFigures, bool keepTrailingZeros = false)
        {
            significantFigures = Math.Max(1, significantFigures);
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return Join(NoValueText, string.Empty, unit);
            }

            var magnitude = MagnitudeOf(value);
            var mantissa = value / Math.Pow(10, magnitude);
            var decimals = DecimalsFor(mantissa, significantFigures);
            var rounded = Math.Round(mantissa, decimals, MidpointRounding.AwayFromZero);
            if (Math.Abs(rounded) >= 1000 && magnitude < MaxMagnitude)
            {
                magnitude += 3;
                mantissa = rounded / 1000;
                decimals = DecimalsFor(mantissa, significantFigures);
                rounded = Math.Round(mantissa, decimals, MidpointRounding.AwayFromZero);
            }

            var text = rounded.ToString("F" + decimals, CultureInfo.CurrentCulture);
            if (!keepTrailingZeros)
            {
                text = TrimZeros(text);
            }

            return Join(text, value == 0 ? string.Empty : PrefixFor(magnitude), unit);
        }

        /// <summary>
        /// Formats with a fixed number of decimal places after choosing the SI prefix, e.g. 4712
        /// with 3 places is "4.712 kV", and with 0 places "5 kV".
        /// </summary>
        public static string FormatDecimalPlaces(double value, string unit, int decimalPlaces)
        {
            decimalPlaces = Math.Max(0, Math.Min(15, decimalPlaces));
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return Join(NoValueText, string.Empty, unit);
            }

            var magnitude = MagnitudeOf(value);
            var rounded = Math.Round(value / Math.Pow(10, magnitude), decimalPlaces, MidpointRounding.AwayFromZero);
            if (Math.Abs(rounded) >= 1000 && magnitude < MaxMagnitude)
            {
                magnitude += 3;
                rounded = Math.Round(rounded / 1000, decimalPlaces, MidpointRounding.AwayFromZero);
            }

            return Join(rounded.ToString("F" + decimalPlaces, CultureInfo.CurrentCulture), value == 0 ? string.Empty : PrefixFor(magnitude), unit);
        }

        /// <summary>Rounds a value to the given number of significant figures.</summary>
        public static double RoundToSignificantFigures(double value, int significantFigures)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            var scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - Math.Max(1, significantFigures));
            return Math.Round(value / scale, MidpointRounding.AwayFromZero) * scale;
        }

        /// <summary>
        /// Rounds a value to the given decimal places of the mantissa at its SI prefix
        /// (4712 with 1 place is 4700).
        /// </summary>
        public static double RoundToDecimalPlaces(double value, int decimalPlaces)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            var scale = Math.Pow(10, MagnitudeOf(value));
            return Math.Round(value / scale, Math.Max(0, Math.Min(15, decimalPlaces)), MidpointRounding.AwayFromZero) * scale;
        }

        /// <summary>Rounds a value to the step of <paramref name="roundSize"/>; None leaves it.</summary>
        public static double Round(double value, RoundSize roundSize)
        {
            if (roundSize == RoundSize.None || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            var step = Math.Pow(10, (int)roundSize);
            return Math.Round(value / step, MidpointRounding.AwayFromZero) * step;
        }

        private static int DecimalsFor(double mantissa, int significantFigures)
        {
            var digitsBeforePoint = mantissa == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(mantissa))) + 1;
            return Math.Max(0, Math.Min(15, significantFigures - Math.Max(1, digitsBeforePoint)));
        }

        private static string TrimZeros(string text)
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (!text.Contains(separator))
            {
                return text;
            }

            text = text.TrimEnd('0');
            return text.EndsWith(separator, StringComparison.Ordinal) ? text.Substring(0, text.Length - separator.Length) : text;
        }

        private static string Join(string number, string prefix, string unit)
        {
            var suffix = prefix + (unit ?? string.Empty);
            return suffix.Length == 0 ? number : number + " " + suffix;
        }

        /// <summary>Formats with the given significant figures, e.g. "4.7 kV".</summary>
        public string ToString(int significantFigures, bool keepTrailingZeros = false)
        {
            return FormatSignificantFigures(Value, Unit, significantFigures, keepTrailingZeros);
        }

        /// <summary>
        /// Formats with the given significant figures; <paramref name="compact"/> drops the space
        /// before the prefix and unit, e.g. "4.7kV" (used for zoom factors such as "x10").
        /// </summary>
        public string ToString(int significantFigures, bool keepTrailingZeros, bool compact)
        {
            var text = ToString(significantFigures, keepTrailingZeros);
            return compact ? text.Replace(" ", string.Empty) : text;
        }

        /// <summary>Formats with three significant figures, e.g. "4.7 kV".</summary>
        public override string ToString()
        {
            return ToString(3);
        }

        public bool Equals(EngineeringNumber other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return Value.Equals(other.Value) && string.Equals(Unit, other.Unit, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EngineeringNumber);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Value.GetHashCode() * 397) ^ Unit.GetHashCode();
            }
        }

        /// <summary>Orders by value; null comes first.</summary>
        public int CompareTo(EngineeringNumber other)
        {
            return ReferenceEquals(other, null) ? 1 : Value.CompareTo(other.Value);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as EngineeringNumber);
        }

        public static bool operator ==(EngineeringNumber left, EngineeringNumber right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(EngineeringNumber left, EngineeringNumber right)
        {
            return !(left == right);
        }

        public static bool operator <(EngineeringNumber left, EngineeringNumber right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >(EngineeringNumber left, EngineeringNumber right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <=(EngineeringNumber left, EngineeringNumber right)
        {
            return Compare(left, right) <= 0;
        }

        public static bool operator >=(EngineeringNumber left, EngineeringNumber right)
        {
            return Compare(left, right) >= 0;
        }

        public static EngineeringNumber operator +(EngineeringNumber left, EngineeringNumber right)
        {
            return new EngineeringNumber((double)left.Value + right.Value, left.Unit);
        }

        public static EngineeringNumber operator -(EngineeringNumber left, EngineeringNumber right)
        {
            return new EngineeringNumber((double)left.Value - right.Value, left.Unit);
        }

        public static EngineeringNumber operator -(EngineeringNumber value)
        {
            return new EngineeringNumber(-value.Value, value.Unit);
        }

        public static EngineeringNumber operator *(EngineeringNumber left, double right)
        {
            return new EngineeringNumber(left.Value * right, left.Unit);
        }

        public static EngineeringNumber operator /(EngineeringNumber left, double right)
        {
            return new EngineeringNumber(left.Value / right, left.Unit);
        }

        private static int Compare(EngineeringNumber left, EngineeringNumber right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null) ? 0 : -1;
            }

            return left.CompareTo(right);
        }
    }
}
