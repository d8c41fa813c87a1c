/*
 * Linear probe scaling, invertible while the gradient is non-zero, stored as text in the form
 * linear:m;b.
 */
using System.Globalization;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// Scaling by the equation y = m·x + b (x in volts, y in the probe's unit).
    /// </summary>
    public sealed class LinearProbeScaling : ProbeScaling
    {
        internal const string Prefix = "linear:";

        public LinearProbeScaling(double gradient, double offset)
        {
            Gradient = gradient;
            Offset = offset;
        }

        /// <summary>m</summary>
        public double Gradient { get; }

        /// <summary>b</summary>
        public double Offset { get; }

        /// <summary>
        /// A zero gradient is invalid because ToInput divides by it; ToInput returns 0 in that
        /// case.
        /// </summary>
        public override bool IsValid => Gradient != 0 && !double.IsNaN(Gradient) && !double.IsInfinity(Gradient)
                                        && !double.IsNaN(Offset) && !double.IsInfinity(Offset);

        /// <summary>
        /// With the pressure probe's m of 8.5 and b of -4.25, 0.5 V gives 0 bar and 4.5 V gives 34
        /// bar.
        /// </summary>
        public override double ToOutput(double inputVolts) => Gradient * inputVolts + Offset;

        public override double ToInput(double output) => Gradient == 0 ? 0 : (output - Offset) / Gradient;

        public override string Serialize() =>
            Prefix + Gradient.ToString("R", CultureInfo.InvariantCulture) + ";" + Offset.ToString("R", CultureInfo.InvariantCulture);

        internal static LinearProbeScaling Parse(string text)
        {
            // The caller must already have matched the prefix, because the first Prefix.Length
            // characters are dropped unchecked. A field count other than two, or an unparseable
            // number, yields null. The values' validity is left to IsValid.
            var parts = text.Substring(Prefix.Length).Split(';');
            if (parts.Length != 2) return null;
            if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var m)) return null;
            if (!double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var b)) return null;
            return new LinearProbeScaling(m, b);
        }
    }
}
