using System;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>Magnitude spectrum of a block of samples by a Hann-windowed radix-2 FFT.</summary>
    public static class SpectrumCalculator
    {
        /// <summary>
        /// The amplitude (in the samples' unit, peak) of <paramref name="bins"/> frequency bins
        /// from 0 to half the sample rate. Uses the first 2×bins samples (zero-padded).
        /// </summary>
        public static double[] Magnitudes(float[] samples, int bins)
        {
            int n = 1;
            while (n < bins * 2) n <<= 1;
            var re = new double[n];
            var im = new double[n];
            int count = Math.Min(n, samples.Length);
            double windowSum = 0;
            for (int i = 0; i < count; i++)
            {
                double w = 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / Math.Max(1, count - 1));
                re[i] = samples[i] * w;
                windowSum += w;
            }

            Measurements.Spectrum.Fft(re, im);
            var result = new double[n / 2];
            double scale = windowSum > 0 ? 2 / windowSum : 0;
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Math.Sqrt(re[i] * re[i] + im[i] * im[i]) * scale;
            }

            return result;
        }
    }
}
