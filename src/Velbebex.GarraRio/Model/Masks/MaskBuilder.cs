using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// Makes a mask from a channel's waveform: at each sample the band runs from the lowest to the
    /// highest value within ± the X tolerance, widened by the Y tolerance.
    /// </summary>
    public static class MaskBuilder
    {
        /// <param name="xTolerance">Seconds either side of each sample.</param>
        /// <param name="yTolerance">Channel units above and below.</param>
        public static Mask FromWaveform(string name, string channelName, IReadOnlyList<float> samples, double sampleInterval, int triggerIndex,
            double xTolerance, double yTolerance)
        {
            if (samples == null)
            {
                throw new ArgumentNullException(nameof(samples));
            }
            if (sampleInterval <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(sampleInterval));
            }
            int reach = (int)Math.Round(Math.Abs(xTolerance) / sampleInterval);
            double y = Math.Abs(yTolerance);
            List<MaskPoint> points = new List<MaskPoint>(samples.Count);
            for (int i = 0; i < samples.Count; i++)
            {
                double min = double.MaxValue;
                double max = double.MinValue;
                for (int j = Math.Max(0, i - reach); j <= Math.Min(samples.Count - 1, i + reach); j++)
                {
                    min = Math.Min(min, samples[j]);
                    max = Math.Max(max, samples[j]);
                }
                points.Add(new MaskPoint((i - triggerIndex) * sampleInterval, min - y, max + y));
            }
            return new Mask(name, channelName, points);
        }
    }
}
