using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The timebase arithmetic: the 1-2-5 times per division, and the sample interval, rate and
    /// count that follow from a time per division and the device's limits.
    /// </summary>
    public static class TimebaseCalculator
    {
        private static readonly double[] Mantissas = { 1, 2, 5 };

        /// <summary>
        /// The 1-2-5 sequence from <paramref name="min"/> to <paramref name="max"/> inclusive,
        /// e.g. 1 ns, 2 ns, 5 ns, 10 ns ... 1 ks. Values are rounded to 12 significant digits so
        /// that 1e-3 is exactly the double 0.001.
        /// </summary>
        public static IReadOnlyList<double> OneTwoFive(double min, double max)
        {
            var list = new List<double>();
            int startExp = (int)Math.Floor(Math.Log10(min)) - 1;
            int endExp = (int)Math.Ceiling(Math.Log10(max)) + 1;
            for (int e = startExp; e <= endExp; e++)
            {
                foreach (var m in Mantissas)
                {
                    double v = double.Parse((m * Math.Pow(10, e)).ToString("G12", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                    if (v >= min * (1 - 1e-9) && v <= max * (1 + 1e-9))
                    {
                        list.Add(v);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Sample interval for a collection time when the sample count is the target: the
        /// smallest multiple of the device's fastest interval that keeps the count within
        /// <paramref name="targetSamples"/>.
        /// </summary>
        public static double IntervalForSampleTarget(double collectionTime, int targetSamples, double maxSampleRate)
        {
            double baseInterval = 1.0 / maxSampleRate;
            double wanted = collectionTime / Math.Max(1, targetSamples);
            double k = Math.Max(1, Math.Ceiling(wanted / baseInterval - 1e-9));
            return k * baseInterval;
        }

        /// <summary>
        /// Sample interval for a target sample rate: the multiple of the device's fastest
        /// interval nearest to 1/rate, never faster than the device.
        /// </summary>
        public static double IntervalForRateTarget(double targetRate, double maxSampleRate)
        {
            double baseInterval = 1.0 / maxSampleRate;
            double wanted = 1.0 / Math.Max(1e-12, targetRate);
            double k = Math.Max(1, Math.Round(wanted / baseInterval));
            return k * baseInterval;
        }

        /// <summary>Number of samples in the collection time at this interval, at least 1 and at most the cap.</summary>
        public static int SampleCount(double collectionTime, double interval, long maxSamples)
        {
            double n = Math.Floor(collectionTime / interval + 1e-9);
            n = Math.Max(1, Math.Min(n, Math.Min(maxSamples, int.MaxValue)));
            return (int)n;
        }

        /// <summary>
        /// The 1-2-5 value <paramref name="steps"/> steps above (or below, when negative) the 1-2-5
        /// value nearest to <paramref name="value"/>, e.g. Step125(1000, 1) = 2000, Step125(1000, -1) = 500;
        /// from a value off the grid the first step goes to the next grid value that way (60 -> 100 or 50).
        /// </summary>
        public static double Step125(double value, int steps)
        {
            if (value <= 0) return 1;
            int e = (int)Math.Floor(Math.Log10(value) + 1e-9);
            double m = value / Math.Pow(10, e);
            int mi = m < 1.5 ? 0 : m < 3.5 ? 1 : m < 7.5 ? 2 : 3;
            // Off the grid, the nearest value on the side of the step is the first step.
            double nearest = (mi == 3 ? 10 : Mantissas[mi]) * Math.Pow(10, e);
            if (steps < 0 && nearest < value * (1 - 1e-9)) steps++;
            else if (steps > 0 && nearest > value * (1 + 1e-9)) steps--;
            int index = e * 3 + mi + steps;
            int exp = (int)Math.Floor(index / 3.0);
            int mant = index - exp * 3;
            double result = Mantissas[mant] * Math.Pow(10, exp);
            return double.Parse(result.ToString("G12", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
