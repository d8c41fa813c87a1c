using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Spectrum-mode settings (window, bins, axes, logarithmic unit, zoom) and the FFT they drive:
    /// <see cref="ComputeDisplay"/> turns a channel's samples into the values spectrum mode draws.
    /// </summary>
    public class SpectrumSettingsModel
    {
        public static readonly int[] BinChoices = { 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 };

        public WindowFunction Window { get; set; } = WindowFunction.BlackmanHarris;
        public int NumberOfBins { get; set; } = 16384;

        /// <summary>Sample interval of the capture that the spectrum is computed from, in seconds.</summary>
        public double SampleInterval { get; set; } = 1e-6;

        /// <summary>Samples a channel captures; the FFT uses at most 2·bins of them.</summary>
        public int SampleCount { get; set; } = 10000;

        /// <summary>Magnitude, Average or PeakHold.</summary>
        public string YDisplayMode { get; set; } = "Magnitude";

        /// <summary>Linear or Logarithmic.</summary>
        public string YScale { get; set; } = "Logarithmic";

        /// <summary>dBV, dBu, dBm or ArbitraryDb.</summary>
        public string LogarithmicUnit { get; set; } = "dBV";

        /// <summary>Load impedance in ohms for dBm.</summary>
        public double DbmImpedance { get; set; } = 50;

        /// <summary>Reference level in volts for arbitrary dB.</summary>
        public double ArbitraryDbReference { get; set; } = 1;

        /// <summary>Linear or Logarithmic.</summary>
        public string XScale { get; set; } = "Linear";

        public int Decades { get; set; } = 4;

        /// <summary>Start and stop of the visible frequency span, as fractions of the full span.</summary>
        public double StartZoom { get; set; }
        public double StopZoom { get; set; } = 1;

        public event EventHandler Changed;

        /// <summary>Starts the average and peak hold again and tells the listeners.</summary>
        public void RaiseChanged()
        {
            _held.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private readonly Dictionary<int, (double[] Values, int Count)> _held = new Dictionary<int, (double[], int)>();
        private double _heldInterval;
        private (double Low, double High, int Nyquist, bool Log) _axis = (0, 1, 1, false);

        /// <summary>
        /// The fraction of the full span (0 … half the sample rate) that the last <see cref="Display"/>
        /// drew at this fraction of its width: its start/stop span, linear or logarithmic.
        /// </summary>
        public double AxisFraction(double x)
        {
            var a = _axis;
            return (a.Log ? a.Low * Math.Pow(a.High / a.Low, x) : a.Low + x * (a.High - a.Low)) / a.Nyquist;
        }

        /// <summary>Frequency step between bins: the sample rate over the FFT's length (2·bins, or fewer when fewer samples are captured).</summary>
        public double BinWidth => 1.0 / CollectionTime;

        /// <summary>Time needed to collect the samples of one FFT.</summary>
        public double CollectionTime => Spectrum.FftLength(Math.Min(SampleCount, 2 * NumberOfBins)) * SampleInterval;

        public double MaximumFrequency => 1.0 / (2 * SampleInterval);

        /// <summary>Converts an RMS volt value into the current Y unit.</summary>
        public double ToDisplayUnit(double rmsVolts)
        {
            if (YScale != "Logarithmic") return rmsVolts;
            double v = Math.Max(rmsVolts, 1e-12);
            switch (LogarithmicUnit)
            {
                case "dBu": return 20 * Math.Log10(v / 0.774597);
                case "dBm": return 10 * Math.Log10(v * v / DbmImpedance / 1e-3);
                case "ArbitraryDb": return 20 * Math.Log10(v / ArbitraryDbReference);
                default: return 20 * Math.Log10(v);
            }
        }

        /// <summary>The spectrum of the last 2·bins samples, in the display unit, one value per bin.</summary>
        public double[] ComputeDisplay(double[] samples, out double binWidth)
        {
            int count = Math.Min(samples.Length, 2 * NumberOfBins);
            var bins = Spectrum.Compute(samples, samples.Length - count, count, Window, out binWidth, SampleInterval);
            return bins.Select(ToDisplayUnit).ToArray();
        }
        /// <summary>
        /// What spectrum mode draws for one channel: the display values (averaged or peak-held over
        /// the captures since the settings changed), between the start and stop zoom, on a linear
        /// or logarithmic (Decades wide) frequency axis.
        /// </summary>
        public double[] Display(int channel, float[] samples, double sampleInterval)
        {
            if (sampleInterval > 0 && sampleInterval != _heldInterval) { _heldInterval = sampleInterval; _held.Clear(); }
            var values = ComputeDisplay(samples.Select(v => (double)v).ToArray(), out _);
            if (YDisplayMode != "Magnitude")
            {
                if (_held.TryGetValue(channel, out var held) && held.Values.Length == values.Length)
                {
                    int n = held.Count + 1;
                    for (int k = 0; k < values.Length; k++)
                        values[k] = YDisplayMode == "PeakHold" ? Math.Max(values[k], held.Values[k]) : held.Values[k] + (values[k] - held.Values[k]) / n;
                    _held[channel] = (values, n);
                }
                else
                {
                    _held[channel] = (values, 1);
                }

                values = (double[])values.Clone();
            }

            int first = (int)(Math.Max(0, Math.Min(1, StartZoom)) * (values.Length - 1));
            int last = Math.Max(first + 1, (int)(Math.Max(0, Math.Min(1, StopZoom)) * (values.Length - 1)));
            _axis = (first, last, values.Length - 1, false);
            if (XScale != "Logarithmic") return values.Skip(first).Take(last - first + 1).ToArray();
            // Logarithmic: Decades decades below the stop frequency, sampled at 1024 points.
            const int points = 1024;
            double low = Math.Max(first, 1), high = Math.Max(low + 1, last);
            low = Math.Max(low, high / Math.Pow(10, Math.Max(1, Decades)));
            _axis = (low, high, values.Length - 1, true);
            var result = new double[points];
            for (int p = 0; p < points; p++)
                result[p] = values[(int)Math.Round(low * Math.Pow(high / low, p / (double)(points - 1)))];
            return result;
        }
    }
}
