/*
 * Keeps the latest value, extremes, mean, sample standard deviation and pass/fail tallies of one
 * measurement across captures. It updates them one value at a time without storing the values,
 * until Reset clears everything.
 */
using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>Running statistics of one measurement over successive captures (Welford).</summary>
    public class MeasurementStatistics
    {
        private double _mean;
        private double _m2;

        public double Value { get; private set; } = double.NaN;
        public double Minimum { get; private set; } = double.NaN;
        public double Maximum { get; private set; } = double.NaN;
        public double Average => Count == 0 ? double.NaN : _mean;
        /// <summary>
        /// Sample deviation divides by Count − 1; one value gives 0 and none gives NaN.
        /// </summary>
        public double StandardDeviation => Count < 2 ? (Count == 1 ? 0 : double.NaN) : Math.Sqrt(_m2 / (Count - 1));
        public int Count { get; private set; }
        public int PassCount { get; private set; }
        public int FailCount { get; private set; }

        /// <summary>Adds one capture's value; NaN values show but do not count.</summary>
        public void Add(double value, bool? passed = null)
        {
            Value = value;
            if (double.IsNaN(value)) return;
            Count++;
            // Welford's update: adding 2 then 4 gives mean 2 and _m2 0, then mean 3 and _m2 0 +
            // 2·(4 − 3) = 2, so the deviation is √2 ≈ 1.41.
            double delta = value - _mean;
            _mean += delta / Count;
            _m2 += delta * (value - _mean);
            Minimum = double.IsNaN(Minimum) ? value : Math.Min(Minimum, value);
            Maximum = double.IsNaN(Maximum) ? value : Math.Max(Maximum, value);
            // A null pass result counts toward neither tally.
            if (passed == true) PassCount++;
            if (passed == false) FailCount++;
        }

        public void Reset()
        {
            Value = Minimum = Maximum = double.NaN;
            _mean = _m2 = 0;
            Count = PassCount = FailCount = 0;
        }
    }
}
