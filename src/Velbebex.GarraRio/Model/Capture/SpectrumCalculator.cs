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

            Fft(re, im);
            var result = new double[n / 2];
            double scale = windowSum > 0 ? 2 / windowSum : 0;
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Math.Sqrt(re[i] * re[i] + im[i] * im[i]) * scale;
            }

            return result;
        }

        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }

            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                double wr = Math.Cos(ang), wi = Math.Sin(ang);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double tr = re[b] * cr - im[b] * ci;
                        double ti = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                        double nr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr;
                        cr = nr;
                    }
                }
            }
        }
    }
}
