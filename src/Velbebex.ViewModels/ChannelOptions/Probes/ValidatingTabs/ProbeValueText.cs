using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Reading and writing the numbers typed in the probe editor (plain or with an SI prefix, "2.5k").
    /// </summary>
    public static class ProbeValueText
    {
        public static readonly string[] Prefixes = { "p", "n", "µ", "m", "", "k", "M", "G", "T" };

        /// <summary>Index of the empty prefix in <see cref="Prefixes"/>.</summary>
        public const int UnitPrefixIndex = 4;

        public static bool TryParse(string text, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text)) return false;
            var t = text.Trim();
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ||
                double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return !double.IsNaN(value) && !double.IsInfinity(value);
            if (EngineeringNumber.TryParse(t, string.Empty, out var number) && number != null && number.IsValid)
            {
                value = number.Value;
                return true;
            }

            return false;
        }

        public static string Format(double value) => value.ToString("G6", CultureInfo.CurrentCulture);

        public static double Multiplier(int prefixIndex) => System.Math.Pow(10, 3 * (prefixIndex - UnitPrefixIndex));
    }
}
