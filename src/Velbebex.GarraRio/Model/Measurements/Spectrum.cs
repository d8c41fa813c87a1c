using System;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Single-sided amplitude spectrum by FFT: the largest power-of-two run of the samples is
    /// windowed and transformed; each bin holds the RMS amplitude of its frequency, corrected for
    /// the coherent gain of the window. Sums of squared bins are powers once divided by
    /// <see cref="NoiseBandwidth"/>.
    /// </summary>
    public static class Spectrum
    {
        /// <summary>The window's coefficient for sample n of count.</summary>
        public static double WindowValue(WindowFunction window, int n, int count)
        {
            if (count <= 1) return 1.0;
            double x = 2.0 * Math.PI * n / (count - 1);
            switch (window)
            {
                case WindowFunction.Hann:
                    return 0.5 - 0.5 * Math.Cos(x);
                case WindowFunction.Hamming:
                    return 0.54 - 0.46 * Math.Cos(x);
                case WindowFunction.Blackman:
                    return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                case WindowFunction.BlackmanHarris:
                    return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                case WindowFunction.FlatTop:
                    return 0.21557895 - 0.41663158 * Math.Cos(x) + 0.277263158 * Math.Cos(2 * x)
                           - 0.083578947 * Math.Cos(3 * x) + 0.006947368 * Math.Cos(4 * x);
                case WindowFunction.Gaussian:
                {
                    double sigma = 0.4;
                    double t = (n - (count - 1) / 2.0) / (sigma * (count - 1) / 2.0);
                    return Math.Exp(-0.5 * t * t);
                }
                case WindowFunction.Triangular:
                    return 1.0 - Math.Abs((n - (count - 1) / 2.0) / ((count - 1) / 2.0));
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// RMS amplitude per bin, bins 0..N/2, with N the largest power of two not above count.
        /// Bin k is at k / (N * sampleInterval) hertz.
        /// </summary>
        public static double[] Compute(double[] samples, int start, int count, WindowFunction window, out double binWidth,
            double sampleInterval)
        {
            int n = FftLength(count);
            var re = new double[n];
            var im = new double[n];
            double gain = 0;
            for (int i = 0; i < n && i < count; i++)
            {
                double w = WindowValue(window, i, n);
                gain += w;
                re[i] = samples[start + i] * w;
            }

            if (gain <= 0) gain = 1;
            Fft(re, im);
            var result = new double[n / 2 + 1];
            for (int k = 0; k <= n / 2; k++)
            {
                double mag = Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / gain;
                // Single-sided: every bin but DC and Nyquist doubles; peak to RMS divides by sqrt 2.
                result[k] = k == 0 || k == n / 2 ? mag : mag * 2.0 / Math.Sqrt(2.0);
            }

            binWidth = 1.0 / (n * sampleInterval);
            return result;
        }

        /// <summary>The largest power of two not above count (at least 2).</summary>
        public static int FftLength(int count)
        {
            int n = 2;
            while (n * 2 <= count) n <<= 1;
            return n;
        }

        /// <summary>
        /// Equivalent noise bandwidth of the window in bins, N·Σw²/(Σw)²: a sum of squared bins
        /// divided by it is the power of that band.
        /// </summary>
        public static double NoiseBandwidth(WindowFunction window, int count)
        {
            int n = FftLength(count);
            double sum = 0, sumSquares = 0;
            for (int i = 0; i < n; i++)
            {
                double w = WindowValue(window, i, n);
                sum += w;
                sumSquares += w * w;
            }

            return sum == 0 ? 1 : n * sumSquares / (sum * sum);
        }

        /// <summary>In-place iterative radix-2 FFT; the length must be a power of two.</summary>
        public static void Fft(double[] re, double[] im)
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
                double wRe = Math.Cos(ang), wIm = Math.Sin(ang);
                for (int i = 0; i < n; i += len)
                {
                    double cRe = 1, cIm = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double tRe = re[b] * cRe - im[b] * cIm;
                        double tIm = re[b] * cIm + im[b] * cRe;
                        re[b] = re[a] - tRe;
                        im[b] = im[a] - tIm;
                        re[a] += tRe;
                        im[a] += tIm;
                        double nRe = cRe * wRe - cIm * wIm;
                        cIm = cRe * wIm + cIm * wRe;
                        cRe = nRe;
                    }
                }
            }
        }

        /// <summary>Index of the largest bin above DC.</summary>
        public static int PeakBin(double[] bins)
        {
            int best = 1;
            for (int k = 1; k < bins.Length; k++)
                if (bins[k] > bins[best]) best = k;
            return Math.Min(best, bins.Length - 1);
        }

        /// <summary>Sum of squares of the bins around one bin, so windowed leakage counts too.</summary>
        public static double BandPower(double[] bins, int centre, int halfWidth)
        {
            double p = 0;
            for (int k = Math.Max(1, centre - halfWidth); k <= Math.Min(bins.Length - 1, centre + halfWidth); k++)
                p += bins[k] * bins[k];
            return p;
        }
    }
}
