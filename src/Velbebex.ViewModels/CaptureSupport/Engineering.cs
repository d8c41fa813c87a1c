using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>Conversions between model doubles and the views' engineering numbers.</summary>
    internal static class Engineering
    {
        /// <summary>An engineering number for a model value.</summary>
        public static EngineeringNumber Create(double value, string unit)
        {
            return new EngineeringNumber(value, unit);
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
