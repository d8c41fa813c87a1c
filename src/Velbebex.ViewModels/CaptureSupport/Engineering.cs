using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>Conversions between model doubles and the views' engineering numbers.</summary>
    internal static class Engineering
    {
        /// <summary>
        /// An engineering number for a model value. The number holds a float, in which powers of
        /// ten such as 1e-6 fall just below the decade (9.99999997e-7) and would show as
        /// "1000 n"; a nudge of one part per million keeps them in their own decade.
        /// </summary>
        public static EngineeringNumber Create(double value, string unit)
        {
            return new EngineeringNumber(value * (1 + 1e-6), unit);
        }

        public static List<EngineeringNumber> ToNumbers(IEnumerable<double> values, string unit)
        {
            return values.Select(v => Create(v, unit)).ToList();
        }

        /// <summary>The entry of <paramref name="list"/> nearest to <paramref name="value"/> (relative).</summary>
        public static EngineeringNumber Nearest(IList<EngineeringNumber> list, double value)
        {
            EngineeringNumber best = null;
            double bestError = double.MaxValue;
            foreach (var n in list)
            {
                double error = System.Math.Abs(n.Value - value) / System.Math.Max(1e-30, System.Math.Abs(value));
                if (error < bestError)
                {
                    bestError = error;
                    best = n;
                }
            }

            return best;
        }
    }
}
